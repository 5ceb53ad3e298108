/*
 * COM enum of three notification kinds; Beep is zero, so it is the default value.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("24298CF1-6E18-4B9C-AB74-AC8B3449B78F"), ComVisible(true)]
    public enum NotifyType
    {
        Beep = 0,
        Light = 2,
        Vibrate = 1
    }
}
