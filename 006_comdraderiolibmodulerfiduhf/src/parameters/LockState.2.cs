namespace com.draderio.lib.module.rfid.uhf.parameters
{
    /// <summary>
    /// Each member pairs the bits to write with a maxBits mask; a zero mask leaves the lock bit
    /// untouched.
    /// </summary>
    public enum LockState
    {
        [LockStateDescriptionAttribute(name: "No Chaged", bits: 0x00, maxBits: 0x00)]
        NoChanged,
        /// <summary>
        /// Unlock writes 0 under a set mask, which clears the bit rather than skipping it.
        /// </summary>
        [LockStateDescriptionAttribute(name: "Unlock", bits: 0x00, maxBits: 0x01)]
        Unlock,
        [LockStateDescriptionAttribute(name: "Lock", bits: 0x01, maxBits: 0x01)]
        Lock,
    }
}
