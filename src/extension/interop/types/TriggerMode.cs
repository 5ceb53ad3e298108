/*
 * COM enum of trigger modes numbered 0, 1, 2 and 4, which leaves 3 unused; Normal is the default
 * value of zero.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("D6EFE323-D5E5-4252-9E76-DFF54F25EAB5"), ComVisible(true)]
    public enum TriggerMode
    {
        Barcode = 1,
        KeyEvent = 4,
        Normal = 0,
        TID = 2
    }
}
