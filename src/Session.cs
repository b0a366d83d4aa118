namespace irvoip
{
    /// <summary>
    /// The state of one call line.
    /// </summary>
    public class Session
    {
        private int _sessionId;
        private bool _sessionState;
        private bool _recvCallState;
        private bool _holdState;
        private bool _earlyMedia;
        private bool _referCall;
        private int _originCallSessionId;

        public void reset()
        {
            _sessionId = 0;
            _sessionState = false;
            _recvCallState = false;
            _holdState = false;
            _earlyMedia = false;
            _referCall = false;
            _originCallSessionId = 0;
        }

        public int getSessionId()
        {
            return _sessionId;
        }

        public void setSessionId(int sessionId)
        {
            _sessionId = sessionId;
        }

        public bool getSessionState()
        {
            return _sessionState;
        }

        public void setSessionState(bool state)
        {
            _sessionState = state;
        }

        public bool getRecvCallState()
        {
            return _recvCallState;
        }

        public void setRecvCallState(bool state)
        {
            _recvCallState = state;
        }

        public bool getHoldState()
        {
            return _holdState;
        }

        public void setHoldState(bool state)
        {
            _holdState = state;
        }

        public bool hasEarlyMedia()
        {
            return _earlyMedia;
        }

        public void setEarlyMedia(bool earlyMedia)
        {
            _earlyMedia = earlyMedia;
        }

        public bool isReferCall()
        {
            return _referCall;
        }

        public int getOriginCallSessionId()
        {
            return _originCallSessionId;
        }

        /// <summary>
        /// The origin id has no setter of its own. It changes only together with the refer flag.
        /// </summary>
        public void setReferCall(bool referCall, int originCallSessionId)
        {
            _referCall = referCall;
            _originCallSessionId = originCallSessionId;
        }
    }
}
