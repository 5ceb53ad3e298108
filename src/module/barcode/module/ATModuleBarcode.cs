/*
 * Drives a barcode engine through an IProtocol. startDecode and stopAction post action commands
 * and return the ResultCode. getVersion, getBarcodeParam and setBarcodeParam send requests with
 * mTimeout and throw ATException on failure. Parameter requests use a one-byte length prefix
 * capped at 190 bytes, and both parameter methods resend after short pauses when the device
 * answers with an error. Device events come in through PumpEvent, which decodes barcode values
 * with the configurable Encoding and passes a numeric code id and the text to the listener given
 * at construction.
 */
using System;
using System.Text;
using System.Threading;

using com.draderio.lib.diagnostics;
using com.draderio.lib.module.barcode.events;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.protocol;
using com.draderio.lib.types;
using com.draderio.lib.util.converts;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.barcode.module
{
    public sealed class ATModuleBarcode
    {
        /// <summary>
        /// Receives each decoded barcode from PumpEvent: code is the hex code id parsed to an int,
        /// and this class always passes null for parameters.
        /// </summary>
        public interface IModuleBarcodeEventListener
        {
            void onReadBarcode(int code, string data, object parameters);
        }

        protected String TAG = typeof(ATModuleBarcode).Name;

        protected static readonly int LEVEL = ATLog.L3;

        /// <summary>
        /// Starting value of mTimeout, passed to every send call until setTimeout changes it.
        /// </summary>
        protected static readonly int DEFAULT_TIMEOUT = 3000;

        private ModuleBarcodeType mType;

        private IProtocol mProtocol;

        private Encoding mEncoding;

        protected int mTimeout;

        protected IModuleBarcodeEventListener mListener;

        public ATModuleBarcode(ModuleBarcodeType type, IProtocol protocol, IModuleBarcodeEventListener listener)
        {
            this.mType = type;
            this.mProtocol = protocol;
            this.mTimeout = DEFAULT_TIMEOUT;
            this.mListener = listener;
            // What Encoding.Default means depends on the runtime and system; callers can replace
            // it through the Encoding property before barcode events arrive.
            this.mEncoding = Encoding.Default;
        }

        public ModuleBarcodeType getType()
        {
            return this.mType;
        }

        public IProtocol getProtocol()
        {
            return this.mProtocol;
        }
        public Int32 getTimeout()
        {
            return this.mTimeout;
        }
        public void setTimeout(int timeout)
        {
            this.mTimeout = timeout;
        }
        public ResultCode startDecode()
        {
            ResultCode ret = ResultCode.NoError;
            // post is called without a timeout, and a failure is returned rather than thrown, so
            // callers must check the result.
            if ((ret = this.getProtocol().post(Constant.CMD_ACTION, Constant.ACT_START_DECODE, null)) != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. startDecode() - Failed to send action [{0}]", ret.toString());
                return ret;
            }
            ATLog.i(TAG, LEVEL, "INFO. startDecode()");
            return ResultCode.NoError;
        }
        public ResultCode stopAction()
        {
            ResultCode ret = ResultCode.NoError;
            if ((ret = this.getProtocol().post(Constant.CMD_ACTION, Constant.ACT_STOP_OPERATION, null)) != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. stopAction() - Failed to send action [{0}]", ret.toString());
                return ret;
            }
            ATLog.i(TAG, LEVEL, "INFO. stopAction()");
            return ResultCode.NoError;
        }
        public String getVersion()
        {
            String retVal = "";
            Response response = null;
            // A failed request throws ATException carrying the device's result code instead of
            // returning a string.
            if ((response = this.getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_BARCODE_REVISION, null, this.mTimeout)).getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. getVersion() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            retVal = BitConvert.toString(response.getData());
            try
            {
                // CR and LF become spaces and the ends are trimmed, so a reply such as "1.2\r\n"
                // yields "1.2" and a multi-line reply becomes one line.
                retVal = retVal.Replace(Convert.ToChar(0x0D), Convert.ToChar(0x20));
                retVal = retVal.Replace(Convert.ToChar(0x0A), Convert.ToChar(0x20));
                retVal = retVal.Trim();
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. getVersion() - [{0}]", e.Message);
            }
            ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", retVal);
            return retVal;
        }
        /*
                * Barcode Config Function
                */

        private static readonly int MAX_PARAM_LENGTH = 190;

        /// <summary>
        /// Reads the current values of the named barcode parameters. The request is laid out as
        /// [count, name bytes...] and the reply as [count, values...], and only the values are
        /// returned.
        /// </summary>
        public byte[] getBarcodeParam(byte[] names)
        {
            int nameArrayLength = 0;
            byte[] request = null;

            byte[] retVal = null;

            // The cap of 190 lets the count fit in one byte; longer input is cut to 190 without
            // notice. For example, names a,b,c give the request [3,a,b,c].
            nameArrayLength = names.Length > MAX_PARAM_LENGTH ? MAX_PARAM_LENGTH : names.Length;

            request = new byte[nameArrayLength + 1];
            request[0] = ((byte)nameArrayLength);

            System.Array.Copy(names, 0, request, 1, nameArrayLength);

            int retry = 5;

            Response response = null;

            // Only BusyDevice is retried. retry starts at 5 and is decremented after each busy
            // answer, so there are at most five sends with 10 ms pauses; any other error leaves
            // the loop at once.
            while ((response = this.getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_BARCODE_PARAM, request, this.mTimeout)).getCode() != ResultCode.NoError)
            {
                if (response.getCode() != ResultCode.BusyDevice)
                {
                    break;
                }

                if (--retry <= 0)
                {
                    break;
                }

                ATLog.e(TAG, "ERROR. retry to send");
                Thread.Sleep(10);
            }

            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to response [{1}] !!!", Dump.dump(names), response.getCode());
                throw new ATException(response.getCode());
            }

            retVal = response.getData();
            nameArrayLength = retVal[0];

            // The count byte must match the payload: the reply [2,x,y] has length 3 and returns
            // [x,y], and any mismatch throws OperationFailed.
            if (retVal.Length != nameArrayLength + 1)
            {
                ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to invalid response data length", Dump.dump(names));
                throw new ATException(ResultCode.OperationFailed);
            }

            byte[] configValues = new byte[nameArrayLength];
            System.Array.Copy(retVal, 1, configValues, 0, nameArrayLength);

            ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}]) - [{1}]", Dump.dump(names), Dump.dump(configValues));
            return configValues;
        }

        /// <summary>
        /// Writes raw parameter bytes with the same [count, bytes...] layout and 190-byte cap as
        /// getBarcodeParam.
        /// </summary>
        public void setBarcodeParam(byte[] parameters)
        {
            int parameterLength = 0;
            byte[] request = null;

            parameterLength = parameters.Length > MAX_PARAM_LENGTH ? MAX_PARAM_LENGTH : parameters.Length;

            request = new byte[parameterLength + 1];
            request[0] = ((byte)parameterLength);

            System.Array.Copy(parameters, 0, request, 1, parameterLength);

            int retry = 5;

            Response response = null;
            // Unlike getBarcodeParam, every error code is retried, again with at most five sends
            // 10 ms apart. Each failure is logged, and the code from the last attempt is thrown.
            while ((response = this.getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_BARCODE_PARAM, request, this.mTimeout)).getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. setBarcodeParam([{0}]) - Failed to response [{1}]", Dump.dump(parameters), response.getCode());

                if (--retry <= 0)
                {
                    break;
                }

                ATLog.e(TAG, "ERROR. retry to send");
                Thread.Sleep(10);
            }

            if (response.getCode() != ResultCode.NoError)
            {
                throw new ATException(response.getCode());
            }

            ATLog.i(TAG, LEVEL, "INFO. setBarcodeParam({0})", Dump.dump(parameters));
        }

        public Encoding Encoding
        {
            get
            {
                return mEncoding;
            }
            set
            {
                this.mEncoding = value;
            }
        }

        /// <summary>
        /// Only EVENT_BARCODE_VALUE is handled; other event ids are ignored.
        /// </summary>
        public void PumpEvent(int eventId, byte[] data)
        {
            if (eventId == Constant.EVENT_BARCODE_VALUE)
            {
                string value = mEncoding.GetString(data);

                // The first two characters are the code id in hex and the rest is the barcode, so
                // "1D12345" gives code 29 and data "12345". Text shorter than two characters or a
                // non-hex prefix makes Substring or Convert.ToByte throw.
                int codeId = Convert.ToByte(value.Substring(0, 2), 16);
                string barcode = value.Substring(2);

                if (mListener != null)
                {
                    mListener.onReadBarcode(codeId, barcode, null);
                }

                // The event id is logged as a character, after the listener has returned.
                ATLog.i(TAG, LEVEL, "INFO. PumpEvent([{0}], [{1}])", Convert.ToChar(eventId), Dump.dump(data));
            }
        }
    }
}
