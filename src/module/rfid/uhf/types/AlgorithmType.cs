/*
 * Choices between a fixed and a dynamic Q value, with display names; FixedQ is 0 and DynamicQ is
 * 1.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    public enum AlgorithmType
    {
        [ExtraDescriptionAttribute(name: "Fixed Q Value")]
        FixedQ,
        [ExtraDescriptionAttribute(name: "DynamicQ Value")]
        DynamicQ,
    }
}
