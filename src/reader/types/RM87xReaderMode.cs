/*
 * Codes multi-tag as 0 and single-tag as 2, so no member has the value 1; a default value means
 * MultiTag.
 */
namespace com.draderio.lib.reader.types
{
    using com.draderio.lib.types;

    /// <summary>
    ///     Rfid Reader Mode.
    /// </summary>
    public enum RM87xReaderMode
    {
        [ExtraDescriptionAttribute("Multi Tag")]
        MultiTag = 0x00,

        [ExtraDescriptionAttribute("Single Tag")]
        SingleTag = 0x02,
    }
}
