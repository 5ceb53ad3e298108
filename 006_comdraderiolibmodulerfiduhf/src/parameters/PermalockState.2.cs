/*
 * Permalock choices use the same attribute form as LockState: NoChanged has action and mask 0x00,
 * and PermalLock has both set to 0x01.
 */
namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public enum PermalockState
    {
        [LockStateDescriptionAttribute(description: "No Chaged", action: 0x00, mask: 0x00)]
        NoChanged,
        [LockStateDescriptionAttribute(description: "PermalLock", action: 0x01, mask: 0x01)]
        PermalLock,
    }
}
