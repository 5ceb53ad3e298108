/*
 * Exception that carries a ResultCode, read back with getCode, so callers can tell failures apart
 * by code rather than by message.
 */
using System;
using com.draderio.lib.types;

namespace com.draderio.lib.diagnostics
{
    /// <summary>
    /// AT Exception
    /// </summary>
    public sealed class ATException : Exception
    {
        private const long serialVersionUID = -4151695467872484869L;
        private ResultCode mCode;

        public ATException(ResultCode code) : base()
        {
            mCode = code;
        }

        public ResultCode getCode()
        {
            return mCode;
        }
    }
}
