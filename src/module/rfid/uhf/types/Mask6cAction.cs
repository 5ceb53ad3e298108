/*
 * Eight Select actions for Gen2 tags, named by their effect on matching and non-matching tags; the
 * attribute name describes the inventoried flag and the subname describes the SL flag.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.types
{
    public enum Mask6cAction
    {
        /// <summary>
        /// The actions are declared in Gen2 action code order, so the implicit values 0 to 7 equal
        /// the codes; for example, BA is 4, which is binary 100.
        /// </summary>
        [ExtraDescriptionAttribute(name: "Matching: inventoried →A, Non-Matching: inventoried → B", subname: "Matching: assert SL, Non-Matching: deassert SL")]
        AB,
        [ExtraDescriptionAttribute(name: "Matching: inventoried → A, Non-Matching: do nothing", subname: "Matching: assert SL, Non-Matching: do nothing")]
        AN,
        [ExtraDescriptionAttribute(name: "Matching: do nothing, Non-Matching: inventoried → B", subname: "Matching: do nothing, Non-Matching: deassert SL")]
        NB,
        /// <summary>
        /// MN toggles: matching tags swap A and B or negate SL, while non-matching tags stay as
        /// they are.
        /// </summary>
        [ExtraDescriptionAttribute(name: "Matching: A→B,B→A, Non-Matching: do nothing", subname: "Matching: negate SL, Non-Matching: do nothing")]
        MN,
        [ExtraDescriptionAttribute(name: "Matching: inventoried → B, Non-Matching: inventoried → A", subname: "Matching: deassert SL, Non-Matching: assert SL")]
        BA,
        [ExtraDescriptionAttribute(name: "Matching: inventoried → B, Non-Matching: do nothing", subname: "Matching: deassert SL, Non-Matching: do nothing")]
        BN,
        [ExtraDescriptionAttribute(name: "Matching: do nothing, Non-Matching: inventoried → A", subname: "Matching: do nothing, Non-Matching: assert SL")]
        NA,
        [ExtraDescriptionAttribute(name: "Matching: do nothing, Non-Matching: A→B,B→A", subname: "Matching: do nothing, Non-Matching: negate SL")]
        NM,
    }
}
