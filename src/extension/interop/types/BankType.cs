/*
 * COM enum of four memory banks numbered 0 to 3; an unset value reads as Reserved.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("A8AD7A3D-27DE-4D8F-BF77-4B9DA70F9279"), ComVisible(true)]
    public enum BankType
    {
        EPC = 1,
        Reserved = 0,
        TID = 2,
        User = 3
    }
}
