/*
 * Two-value COM enum, with NoChanged as zero and Permalock as one.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("D48723F5-6CB4-4C4F-A99C-12A189DED45C"), ComVisible(true)]
    public enum PermalockState
    {
        NoChanged = 0,
        Permalock = 1
    }
}
