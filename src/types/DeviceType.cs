/*
 * Lists the reader models under fixed numeric codes. EnumExtension.toString returns each label,
 * and Version.setVersion picks a member from the firmware prefix, so only some members can come
 * from a version string.
 */
namespace com.draderio.lib.types
{
    /// <summary>
    /// The numeric values are fixed codes, not positions, so new models must take unused numbers.
    /// Unknown (0) is what setVersion assigns to unrecognized firmware strings.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// setVersion never yields AT188; firmware starting with "df-" maps to AT188N instead.
        /// </summary>
        [ExtraDescription("AT188")]
        AT188 = 13,
        [ExtraDescription("AT188N")]
        AT188N = 0x11,
        [ExtraDescription("AT188NP")]
        AT188NP = 0x18,
        [ExtraDescription("AT288")]
        AT288 = 12,
        [ExtraDescription("AT288N")]
        AT288N = 0x10,
        [ExtraDescription("AT311")]
        AT311 = 4,
        [ExtraDescription("AT312")]
        AT312 = 5,
        /// <summary>
        /// Firmware with either "bd-" or "sp-" maps here, and IsSupportFrequency is true only from
        /// full version 2.2.1.7.
        /// </summary>
        [ExtraDescription("AT388")]
        AT388 = 0x12,
        [ExtraDescription("AT388N")]
        AT388N = 0x1b,
        [ExtraDescription("AT511")]
        AT511 = 3,
        [ExtraDescription("AT870A")]
        AT870A = 11,
        [ExtraDescription("AT911")]
        AT911 = 1,
        [ExtraDescription("AT911(ELTEZA[US])")]
        AT911_ELTEZA_US = 6,
        [ExtraDescription("AT911(ELTEZA[EU])")]
        AT911_ELTEZA_EU = 7,
        [ExtraDescription("AT911N")]
        AT911N = 2,
        [ExtraDescription("AT911N(ELTEZA[US])")]
        AT911N_ELTEZA_US = 9,
        [ExtraDescription("AT911N(ELTEZA[EU])")]
        AT911N_ELTEZA_EU = 10,
        [ExtraDescription("ATD100")]
        ATD100 = 0x15,
        [ExtraDescription("ATD100N")]
        ATD100N = 0x17,
        [ExtraDescription("ATD200")]
        ATD200 = 0x1c,
        [ExtraDescription("ATD205")]
        ATD205 = 0x1d,
        /// <summary>
        /// ATS100 and ATS200 come from "ats-" and "ats2-" firmware, and only they report life
        /// percentage, each from its own minimum version.
        /// </summary>
        [ExtraDescription("ATS100")]
        ATS100 = 20,
        [ExtraDescription("ATS200")]
        ATS200 = 0x19,
        [ExtraDescription("ATS3")]
        ATS3 = 0x1e,
        [ExtraDescription("ATS8")]
        ATS8 = 0x1f,
        [ExtraDescription("ATSL")]
        ATSL = 0x13,
        /// <summary>
        /// ATT739 is chosen for firmware starting with "V" or "v", so no dash is needed.
        /// </summary>
        [ExtraDescription("ATT739")]
        ATT739 = 0x1a,
        [ExtraDescription("ATX556")]
        ATX556 = 0x20,
        /// <summary>
        /// setVersion maps "bl-" firmware to RFPrisma rather than RFBlaster, and isPrisma accepts
        /// both.
        /// </summary>
        [ExtraDescription("RF Blaster")]
        RFBlaster = 14,
        [ExtraDescription("RF Prisma")]
        RFPrisma = 15,
        [ExtraDescription("RP100")]
        RP100 = 0x16,
        [ExtraDescription("UHF Android")]
        UHFAndroid = 0x21,
        [ExtraDescription("Unknown")]
        Unknown = 0,
        [ExtraDescription("XCRF1003 (INVENGO)")]
        XCRF1003 = 8
    }
}
