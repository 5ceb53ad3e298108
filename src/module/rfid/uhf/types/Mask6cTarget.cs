/*
 * Select targets: the four sessions S0 to S3 take the values 0 to 3 and SL takes 4, matching the
 * Gen2 target codes.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    public enum Mask6cTarget
    {
        [ExtraDescriptionAttribute(name: "S0")]
        S0,
        [ExtraDescriptionAttribute(name: "S1")]
        S1,
        [ExtraDescriptionAttribute(name: "S2")]
        S2,
        [ExtraDescriptionAttribute(name: "S3")]
        S3,
        [ExtraDescriptionAttribute(name: "SL")]
        SL
    }
}
