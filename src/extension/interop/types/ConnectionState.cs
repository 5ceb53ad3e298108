/*
 * COM enum numbered Disconnected 0, Listen 1, Connecting 2 and Connected 3, so an unset value
 * reads as Disconnected.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("51448211-40F8-464D-BEB7-0DAAAF3EAF11"), ComVisible(true)]
    public enum ConnectionState
    {
        Connected = 3,
        Connecting = 2,
        Disconnected = 0,
        Listen = 1
    }
}
