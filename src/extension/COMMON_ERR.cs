using com.draderio.lib.types;

namespace com.draderio.lib.extension
{
    /// <summary>
    /// The result codes ReaderEx reports, under the names it uses for them.
    /// </summary>
    public static class COMMON_ERR
    {
        public const ResultCode SUCCESS = ResultCode.NoError;
        public const ResultCode UNKNOWN = ResultCode.UnknownError;
        public const ResultCode NOT_AVAILABLE = ResultCode.InvalidModule;
        public const ResultCode NOT_SUPPORT = ResultCode.NotSupported;
        public const ResultCode BUSY = ResultCode.BusyDevice;
        public const ResultCode CONNECT_FAIL = ResultCode.ConnectFail;
        public const ResultCode TIMEOUT = ResultCode.Timeout;
    }
}
