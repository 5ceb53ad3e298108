using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    /// <summary>
    /// Same S0 to S3 order and values as the first four Mask6cTarget members.
    /// </summary>
    public enum SessionTarget
    {
        [ExtraDescriptionAttribute("S0")]
        S0,
        [ExtraDescriptionAttribute("S1")]
        S1,
        [ExtraDescriptionAttribute("S2")]
        S2,
        [ExtraDescriptionAttribute("S3")]
        S3,
    }
}
