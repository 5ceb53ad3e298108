namespace com.draderio.lib.types
{
    using System;

    /// <summary>
    /// Values 0 and 3 to 11 are RFID tag states. 0x1xxxx is decoding, 0x2xxxx covers stored data
    /// and parameter operations, and 0x3xxxx combines inventory and decode. 1 and 2 are device
    /// states, and -1 is a state not yet known.
    /// </summary>
    public enum ActionState
    {
        [ExtraDescription("Undefined")]
        UnDefined = -1,
        [ExtraDescription("Stop Operation")]
        Stop,
        [ExtraDescription("Operation Mode Changing")]
        OperationModeChanging,
        [ExtraDescription("Under Update Firmware")]
        UNDER_UPDATE_FIRMWARE,
        /// <summary>
        /// Inventory6c is set to 3 explicitly, so the implicit values after it run from 4 up to
        /// BlockWrite at 11.
        /// </summary>
        [ExtraDescription("Inventory (6c)")]
        Inventory6c = 3,
        [ExtraDescription("Inventory (6b)")]
        Inventory6b,
        [ExtraDescription("Read Memory (6c)")]
        ReadMemory6c,
        [ExtraDescription("Read Memory (6b)")]
        ReadMemory6b,
        [ExtraDescription("Write Memory (6c)")]
        WriteMemory6c,
        [ExtraDescription("Write Memory (6b)")]
        WriteMemory6b,
        [ExtraDescription("Lock Memory")]
        Lock,
        [ExtraDescription("Perma Lock Memory")]
        PermaLock,
        [ExtraDescription("Kill Memory")]
        Kill,
        [ExtraDescription("Block Erase")]
        BlockErase,
        [ExtraDescription("Block Write")]
        BlockWrite,
        [ExtraDescription("Decoding")]
        Decoding = 0x10001,
        [ExtraDescription("Load Stored Data")]
        LoadStoredData = 0x20001,
        [ExtraDescription("Save Stored Data")]
        SaveStoredData = 0x20002,
        [ExtraDescription("Remove All Stored Data")]
        RemoveAllStoredData = 0x20003,
        [ExtraDescription("Default Parameter")]
        DefaultParameter = 0x20004,
        [ExtraDescription("Inventory And Decode")]
        InventoryAndDecode = 0x30001
    }
}
