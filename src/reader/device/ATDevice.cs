/*
 * Base class for reader devices. Starting, stopping and finding the transport are all passed on to
 * the protocol object held in mProtocol. Subclasses supply version and reader-mode access.
 */
namespace com.draderio.lib.reader.device
{
    using protocol;
    using transport;

    using com.draderio.lib.util.diagnotics;

    public abstract class ATDevice
    {
        protected static readonly int LEVEL = ATLog.L3;



        protected string TAG = typeof(ATDevice).Name;



        /// <summary>
        /// The base constructor leaves this null. A subclass has to assign it before calling start,
        /// stop or getTransport, because each of them dereferences it.
        /// </summary>
        protected ATProtocol mProtocol = null;



        public ATDevice(ATransport transport)
        {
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

        /// <summary>
        /// If the protocol fails to start, this logs an error and returns false; otherwise it logs
        /// at LEVEL and returns true.
        /// </summary>
        public bool start()
        {
            if (false == mProtocol.start())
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

        public abstract string getVersion();

        public abstract void setReaderMode(int mode);

        public abstract int getReaderMode();
    }
}
