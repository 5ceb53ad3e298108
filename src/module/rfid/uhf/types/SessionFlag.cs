/*
 * Inventoried flag choices: A only is 0, B only is 1, and A or B is 2.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    public enum SessionFlag
    {
        [ExtraDescriptionAttribute(name: "A Only")]
        A,
        [ExtraDescriptionAttribute(name: "B Only")]
        B,
        [ExtraDescriptionAttribute(name: "A or B")]
        AB
    }
}
