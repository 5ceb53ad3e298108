/*
 * Abstract base for an HF RFID module that wraps a protocol object and keeps the module type and a
 * timeout for subclasses to use.
 */
using com.draderio.lib.protocol;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.rfid.hf.module
{
    public abstract class ATModuleRfidHf
    {
        //* protected
        //**
        protected string TAG;

        private ModuleRfidHfType mType;
        private IProtocol mProtocol;
        /// <summary>
        /// Protected, so subclasses may change it directly as well as through setTimeout; it starts
        /// at DEFAULT_TIMEOUT.
        /// </summary>
        protected int mTimeout;


        protected static readonly int INFO = ATLog.INFO;

        protected static readonly int DEFAULT_TIMEOUT = 3000;


        //*
        //** Constructor
        public ATModuleRfidHf(IProtocol protocol)
        {
            TAG = typeof(ATModuleRfidHf).Name;

            // mType is private and assigned only here, so getType returns None.
            mType = ModuleRfidHfType.None;
            mProtocol = protocol;
            mTimeout = DEFAULT_TIMEOUT;
        }

        //*
        //** Type
        public ModuleRfidHfType getType()
        {
            return mType;
        }

        //*
        //** Protocol
        public IProtocol getProtocol()
        {
            return mProtocol;
        }

        //*
        //** Timeout
        public int getTimeout()
        {
            return mTimeout;
        }

        public void setTimeout(int timeout)
        {
            // Stored with no range check, so zero or negative values are kept as given.
            mTimeout = timeout;
        }
    }
}
