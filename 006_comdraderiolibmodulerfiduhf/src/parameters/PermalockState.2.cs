namespace com.draderio.lib.module.rfid.uhf.parameters
{
    /// <summary>
    /// Same bits/maxBits scheme as LockState, limited to leaving or setting the permalock bit.
    /// </summary>
    public enum PermalockState
    {
        [LockStateDescriptionAttribute(name: "No Chaged", bits: 0x00, maxBits: 0x00)]
        NoChanged,
        [LockStateDescriptionAttribute(name: "PermalLock", bits: 0x01, maxBits: 0x01)]
        PermalLock,
    }
}
