/*
 * Enumerates operation states for COM callers, with explicit values so the numbers stay stable.
 * Most members sit between 0 and 13. Decoding (0x10001), InventoryAndDecode (0x30001) and the
 * stored-data entries (0x20001 to 0x20004) use higher values, which keeps them apart from that low
 * range.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("A0AECDC3-9318-4E1C-B0BF-CE63D18FA41F"), ComVisible(true)]
    public enum ActionState
    {
        BlockErase = 12,
        BlockWrite = 13,
        DefaultParameter = 0x20004,
        Decoding = 0x10001,
        Inventory6b = 4,
        Inventory6c = 3,
        InventoryAndDecode = 0x30001,
        Kill = 11,
        Lock = 9,
        LoadStoredData = 0x20001,
        PermaLock = 10,
        ReadMemory6b = 6,
        ReadMemory6c = 5,
        RemoveAllStoredData = 0x20003,
        SaveStoredData = 0x20002,
        Stop = 0,
        WriteMemory6b = 8,
        WriteMemory6c = 7
    }
}
