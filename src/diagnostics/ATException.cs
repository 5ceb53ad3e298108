/*
 * Exception that carries a device ResultCode, read back through getCode; no message is passed to
 * the base Exception.
 */
namespace com.draderio.lib.diagnostics
{
    using com.draderio.lib.types;
    using System;

    public class ATException : Exception
    {
        private ResultCode mCode;
        private static readonly long serialVersionUID = -4151695467872484869L;

        public ATException(ResultCode code)
        {
            this.mCode = code;
        }

        public ResultCode getCode()
        {
            return this.mCode;
        }
    }
}
