/*
 * Wraps a device reply as a ResultCode plus an optional payload. A raw frame's first four bytes
 * give the code, and any bytes after them become the payload; the other two constructors set only
 * a code. getResultCode also works on its own, throws on frames shorter than four bytes, and logs
 * every frame it decodes.
 */
namespace com.draderio.lib.protocol
{
    using com.draderio.lib.types;
    using com.draderio.lib.util.converts;
    using com.draderio.lib.util.diagnotics;
    using System;

    public class Response
    {
        private ResultCode mCode;
        private byte[] mData;
        private static readonly int INFO = ATLog.IO;
        private static readonly byte RES_CODE_LENGTH = 4;
        private static readonly string TAG = typeof(Response).Name;

        public Response(int code)
        {
            // Enum.ToObject accepts numbers that no ResultCode member names, so an unknown code is
            // kept as its bare number.
            this.mCode = (ResultCode)EnumExtension.valueOf(typeof(ResultCode), code);
            this.mData = null;
        }

        public Response(ResultCode code)
        {
            this.mCode = code;
            this.mData = null;
        }

        public Response(byte[] data)
        {
            this.mCode = getResultCode(data);
            // Example: a 6-byte frame gives a code from bytes 0 to 3 and a 2-byte payload, while a
            // 4-byte frame makes getData return null rather than an empty array.
            if (data.Length > RES_CODE_LENGTH)
            {
                this.mData = new byte[data.Length - RES_CODE_LENGTH];
                Array.Copy(data, RES_CODE_LENGTH, this.mData, 0, data.Length - RES_CODE_LENGTH);
            }
            else
            {
                this.mData = null;
            }
        }

        public ResultCode getCode()
        {
            return this.mCode;
        }

        public byte[] getData()
        {
            return this.mData;
        }

        public static ResultCode getResultCode(byte[] data)
        {
            // This check runs before the constructor reads data.Length, so a null frame raises
            // this exception rather than a null reference.
            if ((data == null) || (data.Length < RES_CODE_LENGTH))
            {
                throw new Exception("Invalid response data");
            }
            byte[] dest = new byte[4];
            Array.Copy(data, dest, 4);
            // Bytes 0 to 3 go through BitConvert.toUShort and the number is mapped onto
            // ResultCode; the log line, at the ATLog.IO level, dumps the whole frame including its
            // payload.
            ResultCode code = (ResultCode)EnumExtension.valueOf(typeof(ResultCode), BitConvert.toUShort(data, 0, RES_CODE_LENGTH, 0x10));
            ATLog.i(TAG, INFO, "INFO. getResultCode([{0}]) - [{1}]", new object[] { Dump.dump(data), code.toString() });
            return code;
        }

        public override string ToString()
        {
            // The code is printed as at least four hex digits, so 1 prints as 0001, and the dump
            // is given mData, which is null when there is no payload.
            return string.Format("{0:X4}, [{1}]", new object[] { (int)this.mCode, Dump.dump(this.mData) });
        }
    }
}
