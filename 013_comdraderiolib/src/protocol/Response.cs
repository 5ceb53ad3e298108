/*
 * Wraps a device reply as a ResultCode plus an optional payload. The byte-array constructor
 * decodes the first four bytes into the code through getResultCode and keeps any remaining bytes
 * as data. The other two constructors set only the code and leave data null.
 */
using System;
using com.draderio.lib.util.diagnotics;
using System.Runtime.CompilerServices;
using com.draderio.lib.device;

namespace com.draderio.lib.protocol
{
    public sealed class Response
    {
        private static readonly string TAG = typeof(Response).Name;
        private static readonly int INFO = ATLog.IO;

        private const byte RES_CODE_LENGTH = 4;

        private types.ResultCode mCode;
        private byte[] mData;

        public Response(int code)
        {
            // Enum.ToObject accepts any int, so a code with no named ResultCode member still
            // yields a value, which prints as its number.
            mCode = (types.ResultCode)types.EnumExtension.valueOf(typeof(types.ResultCode), code);
            mData = null;
        }

        public Response(types.ResultCode code)
        {
            mCode = code;
            mData = null;
        }

        /// <summary>
        /// parameter must be over 4bytes
        /// </summary>
        /// <param name="data"></param>
        public Response(byte[] data)
        {
            mCode = getResultCode(data);

            // Exactly four bytes leave data null; six bytes, for example, copy indices 4 and 5
            // into a two-byte payload.
            if (data.Length > RES_CODE_LENGTH)
            {
                mData = new byte[data.Length - RES_CODE_LENGTH];
                Array.Copy(data, RES_CODE_LENGTH, mData, 0, data.Length - RES_CODE_LENGTH);
            }
            else
            {
                mData = null;
            }
        }

        public types.ResultCode getCode()
        {
            return mCode;
        }

        public byte[] getData()
        {
            return mData;
        }

        public sealed override string ToString()
        {
            // The code prints as four uppercase hex digits, so InvalidResponseData shows as 5003.
            return string.Format("{0:X4}, [{1}]", (int)mCode, util.diagnotics.Dump.dump(mData));
        }

        public static types.ResultCode getResultCode(byte[] data)
        {
            // Null or fewer than four bytes throws before anything is copied, so the byte-array
            // constructor has the same precondition.
            if (data == null || data.Length < RES_CODE_LENGTH)
                throw new Exception("Invalid response data");

            byte[] codeBytes = new byte[4];
            Array.Copy(data, codeBytes, 4);
            UInt16 codeVal = util.converts.BitConvert.toUShort(data, 0, RES_CODE_LENGTH, 16);
            types.ResultCode code = (types.ResultCode)types.EnumExtension.valueOf(typeof(types.ResultCode), codeVal);

            ATLog.i(TAG, INFO, "INFO. getResultCode([{0}]) - [{1}]", new object[] { util.diagnotics.Dump.dump(data), code.toString() });
            return code;
        }
    }
}
