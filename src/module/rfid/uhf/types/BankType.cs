/*
 * Tag memory banks with display names; the implicit values 0 to 3 follow the Gen2 bank order
 * Reserved, EPC, TID, User.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    public enum BankType
    {
        [ExtraDescriptionAttribute(name: "Reserved")]
        Reserved,
        [ExtraDescriptionAttribute(name: "EPC")]
        EPC,
        [ExtraDescriptionAttribute(name: "TID")]
        TID,
        [ExtraDescriptionAttribute(name: "User")]
        User
    }
}
