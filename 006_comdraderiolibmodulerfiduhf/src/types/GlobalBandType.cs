using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    /// <summary>
    /// Values are explicit because they are numbered codes; Unknown is -1 so that no valid code is
    /// taken for it.
    /// </summary>
    public enum GlobalBandType
    {
        [ExtraDescriptionAttribute("Unknown")]
        Unknown = -1,
        [ExtraDescriptionAttribute("Korea")]
        Korea = 0,
        [ExtraDescriptionAttribute("Europe")]
        Europe = 1,
        [ExtraDescriptionAttribute("North America")]
        NorthAmerica = 2,
        [ExtraDescriptionAttribute("China")]
        China = 3,
        [ExtraDescriptionAttribute("Taiwan")]
        Taiwan = 4,
        [ExtraDescriptionAttribute("Brazil")]
        Brazil = 5,
        [ExtraDescriptionAttribute("Malaysia")]
        Malaysia = 6,
        [ExtraDescriptionAttribute("Hongkong")]
        Hongkong = 7,
        /// <summary>
        /// Japan has three entries that differ by the power level in the label, each with its own
        /// code.
        /// </summary>
        [ExtraDescriptionAttribute("Japan (1W)")]
        Japan1W = 8,
        [ExtraDescriptionAttribute("Japan (250mW)")]
        Japan250mW = 9,
        [ExtraDescriptionAttribute("India")]
        India = 10,
        [ExtraDescriptionAttribute("Indonesia")]
        Indonesia = 11,
        [ExtraDescriptionAttribute("Japan (125mW)")]
        Japan125mW = 12,
        [ExtraDescriptionAttribute("Israel")]
        Israel = 13,
        [ExtraDescriptionAttribute("Australia")]
        Australia = 14,
        [ExtraDescriptionAttribute("Newzealand")]
        Newzealand = 15,
        [ExtraDescriptionAttribute("Philippines")]
        Philippines = 16,
        [ExtraDescriptionAttribute("Singapore")]
        Singapore = 17,
        [ExtraDescriptionAttribute("Thailand")]
        Thailand = 18,
        [ExtraDescriptionAttribute("Uruguay")]
        Uruguay = 19,
        [ExtraDescriptionAttribute("Vietnam")]
        Vietnam = 20,
        [ExtraDescriptionAttribute("South Africa")]
        SouthAfrica = 21,
        [ExtraDescriptionAttribute("Morocco")]
        Morocco = 22,
        /// <summary>
        /// The Europe B variants come after the other regions with their own codes, separate from
        /// Europe = 1.
        /// </summary>
        [ExtraDescriptionAttribute("Europe B1")]
        Europe_B1 = 23,
        [ExtraDescriptionAttribute("Europe B2")]
        Europe_B2 = 24,
        [ExtraDescriptionAttribute("Europe B3")]
        Europe_B3 = 25,
        /// <summary>
        /// New regions should take the next free number; renumbering would change the meaning of
        /// stored or exchanged codes.
        /// </summary>
        [ExtraDescriptionAttribute("Peru")]
        Peru = 26,
    }
}
