// Stand-in for the PortSIP VoIP SDK (see README): the enums and error codes that the program uses.
namespace PortSIP
{
    public enum AUDIOCODEC_TYPE
    {
        AUDIOCODEC_PCMU,
        AUDIOCODEC_PCMA,
        AUDIOCODEC_G729,
        AUDIOCODEC_DTMF
    }

    public enum TRANSPORT_TYPE
    {
        TRANSPORT_UDP
    }

    public enum PORTSIP_LOG_LEVEL
    {
        PORTSIP_LOG_NONE
    }

    public enum AUDIOSTREAM_CALLBACK_MODE
    {
        AUDIOSTREAM_LOCAL_MIX,
        AUDIOSTREAM_REMOTE_MIX,
        AUDIOSTREAM_LOCAL_PER_CHANNEL,
        AUDIOSTREAM_REMOTE_PER_CHANNEL
    }

    public enum VIDEOSTREAM_CALLBACK_MODE
    {
        VIDEOSTREAM_LOCAL,
        VIDEOSTREAM_REMOTE
    }

    public static class PortSIP_Errors
    {
        public const int ECoreTrialVersionLicenseKey = -1001;
        public const int ECoreWrongLicenseKey = -1002;
    }
}
