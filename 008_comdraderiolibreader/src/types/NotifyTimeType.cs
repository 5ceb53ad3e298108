using com.draderio.lib.types;

namespace com.draderio.lib.reader.types
{
    /// <summary>
    /// NotifyTimeType class
    /// </summary>
    public enum NotifyTimeType : int
    {
        /// <summary>
        /// No Notify
        /// </summary>
        [ExtraDescription("No")]        No = 0,
        /// <summary>
        /// Short Notify
        /// </summary>
        [ExtraDescription("Short")]      Short = 1,
        /// <summary>
        /// Long Notify
        /// </summary>
        [ExtraDescription("Long")]       Long = 2,
    }
}
