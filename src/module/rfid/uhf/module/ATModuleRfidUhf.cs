/*
 * Abstract base for UHF RFID module classes. It keeps the module type, protocol, timeout and event
 * listener given at construction. Subclasses implement PumpEvent, which receives an event id with
 * its raw bytes. They can call the protected listener for tag reads, access results and power gain
 * changes.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.module
{
    public abstract class ATModuleRfidUhf
    {
        protected String TAG;
        protected static readonly int LEVEL = com.draderio.lib.util.diagnotics.ATLog.L3;
        protected static readonly int DEFAULT_TIMEOUT = 3000;

        private draderio.lib.types.ModuleRfidUhfType mType;
        private draderio.lib.protocol.IProtocol mProtocol;
        protected int mTimeout;
        protected IModuleRfidUhfEventListener mListener;

        public ATModuleRfidUhf(draderio.lib.types.ModuleRfidUhfType type, draderio.lib.protocol.IProtocol protocol, IModuleRfidUhfEventListener listener)
        {
            // Uses the base class name, so every subclass logs as ATModuleRfidUhf unless it
            // reassigns TAG.
            TAG = typeof(ATModuleRfidUhf).Name;
            mType = type;
            // The timeout stays 3000 until setTimeout is called, and setTimeout stores any value
            // without a range check.
            mTimeout = DEFAULT_TIMEOUT;
            mProtocol = protocol;
            // Stored as given with no null check.
            mListener = listener;
        }

        public lib.types.ModuleRfidUhfType getType()
        {
            return mType;
        }

        public lib.protocol.IProtocol getProtocol()
        {
            return mProtocol;
        }

        public int getTimeout()
        {
            return mTimeout;
        }

        public void setTimeout(int timeout)
        {
            mTimeout = timeout;
        }

        public abstract void PumpEvent(int eventId, byte[] data);

        public interface IModuleRfidUhfEventListener
        {
            void onReadTag(String tag, Object parameters);
            void onAccessResult(draderio.lib.types.ResultCode code, draderio.lib.types.ActionType action, String epc, String data, Object parameters);
            void onPowerGainChanged(int power, Object parameters);
        }
    }
}
