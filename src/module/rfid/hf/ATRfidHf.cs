/*
 * Abstract base for an HF RFID component bound to a reader: subclasses supply module
 * initialisation, stopping and event handling, while the base holds the reader and an optional
 * module object and reports that module's type.
 */
using com.draderio.lib.device;
using com.draderio.lib.module.rfid.hf.module;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.rfid.hf
{
    public abstract class ATRfidHf
    {
        public abstract bool initMoudle();
        public abstract ResultCode stop();

        public abstract void PumpEvent(int eventId, byte[] data);

        //* protected
        //**
        protected string TAG;

        protected ATModuleRfidHf mModule;
        protected IReader mReader;

        protected static readonly int INFO = ATLog.INFO;


        //*
        //** Constructor
        public ATRfidHf(IReader reader)
        {
            TAG = typeof(ATRfidHf).Name;

            mModule = null;

            mReader = reader;
        }

        //*
        //** Destroy
        public void destroy()
        {
        }

        //*
        //** module
        public ModuleRfidHfType getType()
        {
            // mModule starts as null in the constructor, so until a subclass assigns a module the
            // reported type falls back to None.
            if (mModule != null)
            {
                return mModule.getType();
            }

            return ModuleRfidHfType.None;
        }
    }
}
