/*
 * COM enum of reader models with Unknown at zero; the named models use 17, 18 and 20 to 22, which
 * leaves 19 unused.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("A1C6504D-7CAC-4BA4-8E5A-B98C593664A9"), ComVisible(true)]
    public enum ReaderType
    {
        Unknown = 0,
        AT188N = 17,
        AT388 = 18,
        ATS100 = 20,
        RP100 = 22,
        ATD100 = 21
    }
}
