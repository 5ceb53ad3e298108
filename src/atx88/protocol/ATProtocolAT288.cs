/*
 * Binds an ATProtocol subclass to a transport passed to the base constructor, but none of its
 * overridden operations uses that transport: start logs and returns false, stop only logs, post
 * returns ConnectFail, and send wraps ConnectFail in a Response.
 */
#region Using Directives

using com.draderio.lib.transport;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.protocol;
using com.draderio.lib.types;
using com.draderio.lib.reader.protocol;

#endregion

namespace com.draderio.lib.atx88.protocol
{
    public sealed class ATProtocolAT288 : ATProtocol
    {
        #region Constructors

        public ATProtocolAT288(ATransport transport)
            : base(transport)
        {
            // The log tag comes from the runtime type name, and because the class is sealed that
            // is always ATProtocolAT288.
            TAG = this.GetType().Name;
        }

        #endregion


        #region ATProtocol Members

        public sealed override bool start()
        {

            ATLog.i(TAG, "INFO, start()");

            return false;
        }

        public sealed override void stop()
        {
            ATLog.i(TAG, "INFO, stop()");
        }

        public sealed override ResultCode post(byte cmd, byte sub, byte[] data)
        {
            return ResultCode.ConnectFail;
        }

        public sealed override Response send(byte cmd, byte sub, byte[] data, int timeout)
        {
            return new Response(ResultCode.ConnectFail);
        }
        #endregion
    }
}
