/*
 * COM enum listed as A, AB, B but numbered A 0, B 1 and AB 2.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("9A73C0FA-C6F9-427E-8BC7-02D19A434EA5"), ComVisible(true)]
    public enum QueryTarget
    {
        A = 0,
        AB = 2,
        B = 1
    }
}
