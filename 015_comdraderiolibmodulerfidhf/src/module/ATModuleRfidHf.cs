/*
 * Holds the protocol, type and timeout that an HF RFID module works with, and callers read them
 * through getters. The protocol is kept as passed in, the type starts as Unknown, and the timeout
 * starts at the default.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.hf.module
{
    public abstract class ATModuleRfidHf
    {
        protected string TAG;

        private ModuleRfidHfType mType;
        private draderio.lib.protocol.IProtocol mProtocol;
        protected int mTimeout;
        protected static readonly int DEFAULT_TIMEOUT = 3000;
        protected static readonly int INFO = draderio.lib.util.diagnotics.ATLog.INFO;

        public ATModuleRfidHf(draderio.lib.protocol.IProtocol protocol)
        {
            TAG = typeof(ATModuleRfidHf).Name;
            mType = ModuleRfidHfType.Unknown;
            mProtocol = protocol;
            mTimeout = DEFAULT_TIMEOUT;
        }

        public ModuleRfidHfType getType()
        {
            return mType;
        }

        public draderio.lib.protocol.IProtocol getProtocol()
        {
            return mProtocol;
        }

        public int getTimeout()
        {
            return mTimeout;
        }

         public void setTimeout(int timeout)
        {
            // Stores the value as given, and each new instance starts again at DEFAULT_TIMEOUT.
            mTimeout = timeout;
        }
    }
}
