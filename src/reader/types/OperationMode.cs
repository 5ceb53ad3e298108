namespace com.draderio.lib.reader.types
{
    using com.draderio.lib.types;

    /// <summary>
    ///     Reader's Operation Mode
    /// </summary>
    public enum OperationMode
    {
        [ExtraDescriptionAttribute("Normal")]
        Normal = 0,

        [ExtraDescriptionAttribute("Barcode")]
        Barcode = 1,

        [ExtraDescriptionAttribute("TID")]
        TID = 2,

        /// <summary>
        /// KeyEvent is 4, not 3. Without a Flags attribute, OR-ing modes gives values that match no
        /// member.
        /// </summary>
        [ExtraDescriptionAttribute("Key Event")]
        KeyEvent = 4,

        /// <summary>
        /// HF is 8, which no OR of the modes above gives.
        /// </summary>
        [ExtraDescriptionAttribute("HF")]
        HF = 8,
    }
}
