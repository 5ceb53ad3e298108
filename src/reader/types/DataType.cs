/*
 * Gives each data kind a numeric code and an ExtraDescriptionAttribute label; an unset DataType
 * defaults to zero, which is Unknown.
 */
namespace com.draderio.lib.reader.types
{
    using com.draderio.lib.types;

    /// <summary>
    ///     Data Type.
    /// </summary>
    public enum DataType
    {
        [ExtraDescriptionAttribute("Unknown")]
        Unknown = 0x00,

        [ExtraDescriptionAttribute("Tag")]
        Tag = 0x01,

        [ExtraDescriptionAttribute("Barcode")]
        Barcode = 0x02,
    }
}
