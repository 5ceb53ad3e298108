using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    /// <summary>
    /// Implicit values run 0 to 7 in this order, so reordering changes the action each number
    /// selects.
    /// </summary>
    public enum Mask6cAction
    {
        /// <summary>
        /// The name describes the effect on the inventoried flag and the subname the effect on SL;
        /// the code picks one.
        /// </summary>
        [ExtraDescriptionAttribute("Matching: inventoried →A, Non-Matching: inventoried → B", "Matching: assert SL, Non-Matching: deassert SL")]
        AB,
        [ExtraDescriptionAttribute("Matching: inventoried → A, Non-Matching: do nothing", "Matching: assert SL, Non-Matching: do nothing")]
        AN,
        [ExtraDescriptionAttribute("Matching: do nothing, Non-Matching: inventoried → B", "Matching: do nothing, Non-Matching: deassert SL")]
        NB,
        [ExtraDescriptionAttribute("Matching: A→B,B→A, Non-Matching: do nothing", "Matching: negate SL, Non-Matching: do nothing")]
        MN,
        [ExtraDescriptionAttribute("Matching: inventoried → B, Non-Matching: inventoried → A", "Matching: deassert SL, Non-Matching: assert SL")]
        BA,
        [ExtraDescriptionAttribute("Matching: inventoried → B, Non-Matching: do nothing", "Matching: deassert SL, Non-Matching: do nothing")]
        BN,
        [ExtraDescriptionAttribute("Matching: do nothing, Non-Matching: inventoried → A", "Matching: do nothing, Non-Matching: assert SL")]
        NA,
        [ExtraDescriptionAttribute("Matching: do nothing, Non-Matching: A→B,B→A", "Matching: do nothing, Non-Matching: negate SL")]
        NM,
    }
}
