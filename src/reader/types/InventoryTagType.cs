/*
 * Codes three tag types as 0 to 2, each labelled by an ExtraDescriptionAttribute text matching its
 * name; a default value reads as ISO18000_6C.
 */
namespace com.draderio.lib.reader.types
{
    using com.draderio.lib.types;

    /// <summary>
    ///     Rfid Inventory Tag Type.
    /// </summary>
    public enum InventoryTagType
    {
        [ExtraDescriptionAttribute("ISO18000_6C")]
        ISO18000_6C = 0x00,

        [ExtraDescriptionAttribute("ISO18000_6B")]
        ISO18000_6B = 0x01,

        [ExtraDescriptionAttribute("RAIL")]
        RAIL = 0x02,
    }
}
