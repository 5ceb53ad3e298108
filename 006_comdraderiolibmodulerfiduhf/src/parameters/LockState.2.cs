/*
 * Lock choices; each attribute gives the choice a description, an action value and a mask value.
 */
namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public enum LockState
    {
        [LockStateDescriptionAttribute(description: "No Chaged", action: 0x00, mask: 0x00)]
        NoChanged,
        /// <summary>
        /// Unlock and Lock share mask 0x01 and differ only in the action value.
        /// </summary>
        [LockStateDescriptionAttribute(description: "Unlock", action: 0x00, mask: 0x01)]
        Unlock,
        [LockStateDescriptionAttribute(description: "Lock", action: 0x01, mask: 0x01)]
        Lock,
    }
}
