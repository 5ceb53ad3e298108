/*
 * Codes three notify-time choices as 0 to 2, each with an ExtraDescriptionAttribute label; zero,
 * the default value, is No.
 */
namespace com.draderio.lib.reader.types
{
    using com.draderio.lib.types;

    /// <summary>
    ///     Rfid Notify Time Type.
    /// </summary>
    public enum NotifyTimeType
    {
        [ExtraDescriptionAttribute("No")]
        No = 0x00,

        [ExtraDescriptionAttribute("Short")]
        Short = 0x01,

        [ExtraDescriptionAttribute("Long")]
        Long = 0x02,
    }
}
