/*
 * Provides an ATProtocol that does no I/O. start() only logs and returns false, stop() only logs,
 * and post() and send() both return ER_REQUIRED_REAL_DEVICE without writing anything; the
 * transport is only handed to the base constructor.
 */
using com.draderio.lib.protocol;
using com.draderio.lib.reader.protocol;
using com.draderio.lib.reader.module.rfid.uhf.constants;
using com.draderio.lib.transport;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.atx88.protocol
{
    public class ATProtocolAT288 : ATProtocol
    {                
        #region ATProtocol Override Method

        public ATProtocolAT288(ATransport transport) : base(transport)
        {
            this.TAG = typeof(ATProtocolAT288).Name;
        }

        public override bool start()
        {
            ATLog.i(TAG, "INFO, start()");

            return false;
        }

        public override void stop()
        {
            ATLog.i(TAG, "INFO, stop()");
        }

        public override ResultCode post(byte cmd, byte sub, byte[] data)
        {
            return ResultCode.ER_REQUIRED_REAL_DEVICE;
        }

        /// <summary>
        /// The timeout is ignored and the call returns at once.
        /// </summary>
        public override Response send(byte cmd, byte sub, byte[] data, int timeout)
        {
            return new Response (ResultCode.ER_REQUIRED_REAL_DEVICE);
        }

        #endregion        
    }
}
