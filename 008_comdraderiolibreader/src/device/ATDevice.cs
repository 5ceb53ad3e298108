/*
 * Abstract base for reader devices that hands start and stop to the ATProtocol in mProtocol and
 * logs each outcome through ATLog. getTransport, start and stop all dereference mProtocol, so a
 * subclass must set it first; subclasses also supply getVersion.
 */
using System;
using com.draderio.lib.reader.protocol;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.transport;

namespace com.draderio.lib.reader.device
{
    /// <summary>
    /// ATDevice class
    /// </summary>
    public abstract class ATDevice
    {
        protected string TAG;
        protected static readonly int LEVEL = ATLog.L3;

        protected ATProtocol mProtocol;

        /// <summary>
        /// abstract method for get version
        /// </summary>
        /// <returns>Version</returns>
        public abstract string getVersion();

        public ATDevice(ATransport transport)
        {
            // The log tag is always the base name ATDevice, including in subclasses.
            TAG = typeof(ATDevice).Name;
            
            mProtocol = null;
        }

        public ATransport getTransport()
        {
            return mProtocol.getTransport();
        }

        public ATProtocol getProtocol()
        {
            return mProtocol;
        }

        #region Public Method
        public bool start()
        {
            // A failed protocol start logs an error and returns false; the info log is written
            // only on success.
            if (!mProtocol.start())
            {
                ATLog.e(TAG, "ERROR. start() - Failed to start protocol");
                return false;
            }

            ATLog.i(TAG, LEVEL, "INFO, start()");
            return true;
        }

        public void stop()
        {
            mProtocol.stop();

            ATLog.i(TAG, LEVEL, "INFO, stop()");
        }
        #endregion
    }
}
