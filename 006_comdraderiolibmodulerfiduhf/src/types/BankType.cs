using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    /// <summary>
    /// Declaration order yields 0 to 3, matching the memory bank numbers, so keep the order.
    /// </summary>
    public enum BankType
    {
        [ExtraDescriptionAttribute("Reserved")]
        Reserved,
        [ExtraDescriptionAttribute("EPC")]
        EPC,
        [ExtraDescriptionAttribute("TID")]
        TID,
        [ExtraDescriptionAttribute("User")]
        User
    }
}
