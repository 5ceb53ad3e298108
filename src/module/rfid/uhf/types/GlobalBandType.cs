/*
 * Regional frequency band settings, each with a display name and an explicit number, so a member
 * keeps its value even if members are reordered or new ones are inserted between them.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    public enum GlobalBandType
    {
        /// <summary>
        /// Unknown is the only negative value and lies outside the 0 to 26 range, which the named
        /// regions fill without gaps.
        /// </summary>
        [ExtraDescriptionAttribute(name: "Unknown")]
        Unknown = -1,
        [ExtraDescriptionAttribute(name: "Korea")]
        Korea = 0,
        [ExtraDescriptionAttribute(name: "Europe")]
        Europe = 1,
        [ExtraDescriptionAttribute(name: "North America")]
        NorthAmerica = 2,
        [ExtraDescriptionAttribute(name: "China")]
        China = 3,
        [ExtraDescriptionAttribute(name: "Taiwan")]
        Taiwan = 4,
        [ExtraDescriptionAttribute(name: "Brazil")]
        Brazil = 5,
        [ExtraDescriptionAttribute(name: "Malaysia")]
        Malaysia = 6,
        [ExtraDescriptionAttribute(name: "Hongkong")]
        Hongkong = 7,
        /// <summary>
        /// Japan appears three times, split by output power: 1W at 8, 250mW at 9 and 125mW at 12,
        /// so the Japan values are not contiguous.
        /// </summary>
        [ExtraDescriptionAttribute(name: "Japan (1W)")]
        Japan1W = 8,
        [ExtraDescriptionAttribute(name: "Japan (250mW)")]
        Japan250mW = 9,
        [ExtraDescriptionAttribute(name: "India")]
        India = 10,
        [ExtraDescriptionAttribute(name: "Indonesia")]
        Indonesia = 11,
        [ExtraDescriptionAttribute(name: "Japan (125mW)")]
        Japan125mW = 12,
        [ExtraDescriptionAttribute(name: "Israel")]
        Israel = 13,
        [ExtraDescriptionAttribute(name: "Australia")]
        Australia = 14,
        [ExtraDescriptionAttribute(name: "Newzealand")]
        Newzealand = 15,
        [ExtraDescriptionAttribute(name: "Philippines")]
        Philippines = 16,
        [ExtraDescriptionAttribute(name: "Singapore")]
        Singapore = 17,
        [ExtraDescriptionAttribute(name: "Thailand")]
        Thailand = 18,
        [ExtraDescriptionAttribute(name: "Uruguay")]
        Uruguay = 19,
        [ExtraDescriptionAttribute(name: "Vietnam")]
        Vietnam = 20,
        [ExtraDescriptionAttribute(name: "South Africa")]
        SouthAfrica = 21,
        [ExtraDescriptionAttribute(name: "Morocco")]
        Morocco = 22,
        /// <summary>
        /// Europe has a plain entry at 1 and three variants, B1, B2 and B3, at 23 to 25.
        /// </summary>
        [ExtraDescriptionAttribute(name: "Europe B1")]
        Europe_B1 = 23,
        [ExtraDescriptionAttribute(name: "Europe B2")]
        Europe_B2 = 24,
        [ExtraDescriptionAttribute(name: "Europe B3")]
        Europe_B3 = 25,
        /// <summary>
        /// Peru at 26 is the highest value; a new region would take 27 to keep the numbering
        /// without gaps.
        /// </summary>
        [ExtraDescriptionAttribute(name: "Peru")]
        Peru = 26,
    }
}
