/*
 * Abstract protocol base that holds the transport and a last-error code, leaving start, stop and
 * two command paths to subclasses. Both command paths take a command byte, a sub-command byte and
 * payload bytes. post returns only a ResultCode, while send also takes a timeout and returns a
 * Response.
 */
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.transport;
using com.draderio.lib.protocol;

namespace com.draderio.lib.reader.protocol
{
    using types;
    using draderio.lib.types;

    public abstract class ATProtocol : com.draderio.lib.protocol.IProtocol
    {
        /// <summary>
        /// Log levels offered to subclasses under shorter names; INFO maps to ATLog.INTER and
        /// DETAIL maps to ATLog.DUMP.
        /// </summary>
        protected static readonly int INFO = ATLog.INTER;
        protected static readonly int LEVEL_L4 = ATLog.L4;
        protected static readonly int LEVEL_IO = ATLog.IO;
        protected static readonly int DEBUG = ATLog.DEBUG;
        protected static readonly int DETAIL = ATLog.DUMP;



        protected string TAG = typeof(ATProtocol).Name;



        protected com.draderio.lib.transport.ATransport mTransport = null;

        protected ResultCode mLastError = default(ResultCode);



        public ATProtocol(com.draderio.lib.transport.ATransport transport)
        {
            mTransport = transport;

            mLastError = default(ResultCode);
        }

        public com.draderio.lib.transport.ATransport getTransport()
        {
            return mTransport;
        }

        public abstract bool start();

        public abstract void stop();

        public abstract ResultCode post(byte cmd, byte sub, byte[] data);

        /// <summary>
        /// Unlike post, this takes a timeout and returns a Response instead of a ResultCode.
        /// </summary>
        public abstract Response send(byte cmd, byte sub, byte[] data, int timeout);
    }
}
