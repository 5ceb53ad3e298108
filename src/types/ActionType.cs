/*
 * Action codes for device commands, each tagged with a display name that EnumExtension.toString
 * returns. Most values equal the ACT_ byte of the same name in Constant, and ActionUtil turns a
 * type into the ActionState that tracks it.
 */
namespace com.draderio.lib.types
{
    using System;

    public enum ActionType
    {
        [ExtraDescription("Block Erase")]
        BlockErase = 70,
        [ExtraDescription("Block Write")]
        BlockWrite = 0x57,
        [ExtraDescription("Start Decode")]
        StartDecode = 100,
        [ExtraDescription("Default Parameter")]
        DefaultParameter = 0x61,
        [ExtraDescription("Enter Barcode Bypass Mode")]
        EnterBarcodeBypassMode = 0x59,
        [ExtraDescription("Enter Bypass Mode")]
        EnterBypassMode = 0x42,
        [ExtraDescription("Hard Reset")]
        HardReset = 0x68,
        [ExtraDescription("Inventory")]
        Inventory = 0x66,
        [ExtraDescription("Kill Tag")]
        Kill = 0x6b,
        [ExtraDescription("Leave Bypass Mode")]
        LeaveBypassMode = 0x43,
        /// <summary>
        /// NONE is 0, which no action code on the wire takes.
        /// </summary>
        [ExtraDescription("None")]
        NONE = 0,
        [ExtraDescription("Load Stored Tag")]
        LoadStoredTag = 0x4c,
        [ExtraDescription("Lock Tag")]
        Lock = 0x6c,
        [ExtraDescription("PermaLock Tag")]
        PermaLock = 0x70,
        [ExtraDescription("Read Memory")]
        ReadMemory = 0x72,
        [ExtraDescription("Remove All Stored Tag")]
        RemoveAllStoredTag = 0x44,
        [ExtraDescription("Save Parameter")]
        SaveParameter = 0x53,
        [ExtraDescription("Save Stored Tag")]
        SaveStoredTag = 0x54,
        [ExtraDescription("Soft Reset")]
        SoftReset = 0x62,
        /// <summary>
        /// ActionUtil maps Stop to ActionState.Stop, the same state it returns for any type it does
        /// not map.
        /// </summary>
        [ExtraDescription("Stop Operation")]
        Stop = 0x73,
        /// <summary>
        /// InventoryAndDecode, at 0x65, has no ACT_ constant; ActionUtil maps it to
        /// ActionState.InventoryAndDecode.
        /// </summary>
        [ExtraDescription("Inventory and Decode")]
        InventoryAndDecode = 0x65,
        [ExtraDescription("Write Memory")]
        WriteMemory = 0x77
    }
}
