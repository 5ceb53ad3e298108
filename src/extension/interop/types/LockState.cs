/*
 * COM enum of three lock values: NoChanged is zero, Unlock is 1 and Lock is 2.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("DCC02D06-F077-4DF5-BA21-D887DE9714C5"), ComVisible(true)]
    public enum LockState
    {
        Lock = 2,
        NoChanged = 0,
        Unlock = 1
    }
}
