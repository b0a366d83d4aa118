// Stand-in for the PortSIP VoIP SDK (see README). A SIP and media engine is not rebuilt here:
// this class answers the calls the program makes, keeps what it is told, and carries no call.
// It raises no event, and it refuses every licence key.
using System;
using System.Text;

namespace PortSIP
{
    public class PortSIPLib
    {
        private static readonly string[] _networkCards = { "127.0.0.1" };
        private static readonly string[] _playoutDevices = { "Altoparlante 1", "Altoparlante 2" };
        private static readonly string[] _recordingDevices = { "Microfono 1", "Microfono 2" };

        private int _lastSessionId = 0;
        private int _speakerVolume = 128;
        private int _micVolume = 128;
        private int _recordingDeviceId = 0;
        private int _playoutDeviceId = 0;
        private bool _micMuted = false;

        public PortSIPLib(int callbackIndex, int callbackObject, SIPCallbackEvents callbackEvents)
        {
        }

        public void createCallbackHandlers()
        {
        }

        public void releaseCallbackHandlers()
        {
        }

        public int initialize(TRANSPORT_TYPE transport, PORTSIP_LOG_LEVEL logLevel, string logFilePath, int maxCallLines, string sipAgent, int audioDeviceLayer, int videoDeviceLayer)
        {
            return 0;
        }

        public void unInitialize()
        {
        }

        public int setUser(string userName, string displayName, string authName, string password, string localIP, int localSIPPort, string userDomain, string sipServer, int sipServerPort, string stunServer, int stunServerPort, string outboundServer, int outboundServerPort)
        {
            return 0;
        }

        public int setLicenseKey(string key)
        {
            return PortSIP_Errors.ECoreWrongLicenseKey;
        }

        public void clearAudioCodec()
        {
        }

        public int addAudioCodec(AUDIOCODEC_TYPE codecType)
        {
            return 0;
        }

        public int getNICNums()
        {
            return 1;
        }

        public int getLocalIpAddress(int index, StringBuilder ip, int size)
        {
            return writeName(_networkCards, index, ip);
        }

        public int getNumOfPlayoutDevices()
        {
            return _playoutDevices.Length;
        }

        public int getPlayoutDeviceName(int index, StringBuilder name, int size)
        {
            return writeName(_playoutDevices, index, name);
        }

        public int getNumOfRecordingDevices()
        {
            return _recordingDevices.Length;
        }

        public int getRecordingDeviceName(int index, StringBuilder name, int size)
        {
            return writeName(_recordingDevices, index, name);
        }

        public int getSpeakerVolume()
        {
            return _speakerVolume;
        }

        public int setSpeakerVolume(int volume)
        {
            _speakerVolume = volume;
            return 0;
        }

        public int getMicVolume()
        {
            return _micVolume;
        }

        public int setMicVolume(int volume)
        {
            _micVolume = volume;
            return 0;
        }

        public int setAudioDeviceId(int recordingDeviceId, int playoutDeviceId)
        {
            _recordingDeviceId = recordingDeviceId;
            _playoutDeviceId = playoutDeviceId;
            return 0;
        }

        public int muteMicrophone(bool mute)
        {
            _micMuted = mute;
            return 0;
        }

        public int call(string callee, bool sendSdp, bool videoCall)
        {
            // Here a call never fails and returns 1, 2, 3 and so on. In PortSIP, a failed call
            // returns a negative error code instead of a session id.
            return ++_lastSessionId;
        }

        public int answerCall(int sessionId, bool videoCall)
        {
            return 0;
        }

        public int hangUp(int sessionId)
        {
            return 0;
        }

        public int rejectCall(int sessionId, int code)
        {
            return 0;
        }

        public int hold(int sessionId)
        {
            return 0;
        }

        public int unHold(int sessionId)
        {
            return 0;
        }

        public int createConference(IntPtr videoWindow, int videoWidth, int videoHeight, bool displayLocalVideo)
        {
            return 0;
        }

        public void destroyConference()
        {
        }

        public int joinToConference(int sessionId)
        {
            return 0;
        }

        public int rejectRefer(int referId)
        {
            return 0;
        }

        public int acceptRefer(int referId, string referSignaling)
        {
            return ++_lastSessionId;
        }

        private static int writeName(string[] names, int index, StringBuilder target)
        {
            if (index < 0 || index >= names.Length)
                return -1;

            target.Clear();
            target.Append(names[index]);
            return 0;
        }
    }
}
