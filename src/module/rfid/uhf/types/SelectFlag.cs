/*
 * Sel choices with display names; NotUsed is 0, SL is 1, NotSL is 2 and All is 3.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    public enum SelectFlag
    {
        [ExtraDescriptionAttribute(name: "Not Used")]
        NotUsed,
        [ExtraDescriptionAttribute(name: "SL")]
        SL,
        [ExtraDescriptionAttribute(name: "~SL")]
        NotSL,
        [ExtraDescriptionAttribute(name: "All")]
        All,
    }
}
