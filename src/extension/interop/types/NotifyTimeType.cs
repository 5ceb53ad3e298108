/*
 * COM enum of three durations: No is zero, Short is 1 and Long is 2.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("C15D7526-49DF-41ED-8B97-8C048FD08A39"), ComVisible(true)]
    public enum NotifyTimeType
    {
        Long = 2,
        No = 0,
        Short = 1
    }
}
