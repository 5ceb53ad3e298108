/*
 * COM enum of link kinds: an unset field defaults to VCP, which is zero.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("9A64E82F-9620-43F6-B676-39DFCFEFCFBE"), ComVisible(true)]
    public enum ConnectType
    {
        VCP = 0,
        WiFi = 1
    }
}
