/*
 * Inventory sessions S0 to S3 with display names; the implicit values 0 to 3 follow the Gen2
 * session codes.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    public enum SessionTarget
    {
        [ExtraDescriptionAttribute(name: "S0")]
        S0,
        [ExtraDescriptionAttribute(name: "S1")]
        S1,
        [ExtraDescriptionAttribute(name: "S2")]
        S2,
        [ExtraDescriptionAttribute(name: "S3")]
        S3,
    }
}
