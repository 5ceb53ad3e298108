using com.draderio.lib.types;

namespace com.draderio.lib.extension
{
    /// <summary>
    /// The result code ReaderEx reports when a hex or char string cannot be converted.
    /// </summary>
    public static class DRADERIO_ERR
    {
        public const ResultCode STRING_CONVERT_FAIL = ResultCode.InvalidParameter;
    }
}
