/*
 * Serves as the base for an HF RFID component tied to a reader, keeping an optional module that
 * decides the reported type. Subclasses supply module initialisation, stopping and event pumping.
 */
using com.draderio.lib.device;
using com.draderio.lib.types;
using com.draderio.lib.module.rfid.hf.module;

namespace com.draderio.lib.module.rfid.hf
{
    public abstract class ATRfidHf
    {
        protected string TAG;

        protected ATModuleRfidHf mModule;
        protected IReader mReader;

        protected static readonly int INFO = draderio.lib.util.diagnotics.ATLog.INFO;

        public ATRfidHf(IReader reader) 
        {
            TAG = typeof(ATRfidHf).Name;
            // No module at start, so getType returns Unknown until a subclass assigns one.
            mModule = null;
            mReader = reader;
        }

        public void destroy()
        {

        }

        public ModuleRfidHfType getType()
        {
            if (mModule != null)
            {
                return mModule.getType();
            }
            return ModuleRfidHfType.Unknown;
        }

        public abstract bool initMoudle();
        public abstract ResultCode stop();

        public abstract void PumpEvent(int eventId, byte[] data);  
    }
}
