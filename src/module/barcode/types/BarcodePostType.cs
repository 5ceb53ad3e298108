/*
 * Lists the postal symbologies a reader can be set to, each paired with display text through
 * ExtraDescriptionAttribute. The 31 members use every value from 0 to 30 exactly once. They are
 * declared grouped by kind, singles first and then combinations of two, three and four, so
 * declaration order does not follow numeric order. The values are plain codes, not bit flags: a
 * combination has its own number and is not the OR of its parts.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.barcode.types
{
    public enum BarcodePostType
    {
        /// <summary>
        /// Value 0 turns every postal type off.
        /// </summary>
        [ExtraDescriptionAttribute("Post All Off")]
        Off = 0,

        [ExtraDescriptionAttribute("Australian Post")]
        AustraliaPost = 1,

        [ExtraDescriptionAttribute("British Post")]
        BritishPost = 7,

        /// <summary>
        /// CanadianPost has the highest value, 30, although it is listed among the singles.
        /// </summary>
        [ExtraDescriptionAttribute("Canadian Post")]
        CanadianPost = 30,

        [ExtraDescriptionAttribute("Intelligent Mail Bar Code")]
        InteliMail = 10,

        [ExtraDescriptionAttribute("Japanese Post")]
        JapanPostal = 3,
        
        [ExtraDescriptionAttribute("KIX Post")]
        KixPost = 4,

        [ExtraDescriptionAttribute("Planet Code")]
        Planet  = 5,

        [ExtraDescriptionAttribute("Postal-4i")]
        Postal4i = 9,

        [ExtraDescriptionAttribute("Postnet")]
        Postnet = 6,

        [ExtraDescriptionAttribute("Postnet with B")]
        PostnetB = 11,

        [ExtraDescriptionAttribute("InfoMail")]
        InfoMail = 2,

        /// <summary>
        /// InfoMail_BritishPost takes 8, the only two-way combination whose value falls among the
        /// single types.
        /// </summary>
        [ExtraDescriptionAttribute("InfoMail/British Post")]
        InfoMail_BritishPost = 8,

        /// <summary>
        /// InteliMail (10) and PostnetB (11) combine as 20, which shows combinations are separate
        /// codes and not 10 | 11.
        /// </summary>
        [ExtraDescriptionAttribute("Intelligent Mail Bar Code/Postnet with B")]
        InteliMail_PostnetB = 20,

        [ExtraDescriptionAttribute("Postnet/Postal-4i")]
        Postnet_Postal4i = 14,

        [ExtraDescriptionAttribute("Postnet/Intelligent Mail Bar Code")]
        Postnet_InteliMail = 16,

        [ExtraDescriptionAttribute("Postal-4i/Intelligent Mail Bar Code")]
        Postal4i_InteliMail = 17,

        [ExtraDescriptionAttribute("Postal-4i/Postnet with B")]
        Postal4i_PostnetB = 19,

        /// <summary>
        /// Planet (5) and Postnet (6) combine as 12, not 5 | 6 (7), which is BritishPost.
        /// </summary>
        [ExtraDescriptionAttribute("Planet/Postnet")]
        Planet_Postnet = 12,

        [ExtraDescriptionAttribute("Planet/Postnet with B")]
        Planet_PostnetB = 18,

        [ExtraDescriptionAttribute("Planet/Postal-4i")]
        Planet_Postal4i = 13,

        [ExtraDescriptionAttribute("Planet/Intelligent Mail Bar Code")]
        Planet_InteliMail = 15,

        /// <summary>
        /// The seven three-way combinations take the consecutive values 21 to 27.
        /// </summary>
        [ExtraDescriptionAttribute("Planet/Postnet/Postal-4i")]
        Planet_Postnet_Postal4i = 21,

        [ExtraDescriptionAttribute("Planet/Postnet/Intelligent Mail Bar Code")]
        Planet_Postnet_InteliMail = 22,

        [ExtraDescriptionAttribute("Planet/Postal-4i/Intelligent Mail Bar Code")]
        Planet_Postal4i_InteliMail = 23,

        [ExtraDescriptionAttribute("Postnet/Postal-4i/Intelligent Mail Bar Code")]
        Postnet_Postal4i_InteliMail = 24,

        [ExtraDescriptionAttribute("Planet/Postal-4i/Postnet with B")]
        Planet_Postal4i_PostnetB = 25,

        [ExtraDescriptionAttribute("Planet/Intelligent Mail Bar Code/Postnet with B")]
        Planet_InteliMail_PostnetB = 26,

        [ExtraDescriptionAttribute("Postal-4i/Intelligent Mail Bar Code/Postnet with B")]
        Postal4i_InteliMail_PostnetB = 27,

        /// <summary>
        /// The two four-way combinations, 28 and 29, differ only in Postnet versus Postnet with B.
        /// </summary>
        [ExtraDescriptionAttribute("Planet/Postal-4i/Intelligent Mail Bar Code/Postnet")]
        Planet_Postal4i_InteliMail_Postnet = 28,

        [ExtraDescriptionAttribute("Planet/Postal-4i/Intelligent Mail Bar Code/Postnet with B")]
        Planet_Postal4i_InteliMail_PostnetB = 29
    };
}
