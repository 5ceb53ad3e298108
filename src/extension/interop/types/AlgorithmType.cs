/*
 * Two-member COM enum: FixedQ is 0 and DynamicQ is 1, so an unset value selects FixedQ.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("1B4144A4-AC70-4400-9E80-56B513FB7B17"), ComVisible(true)]
    public enum AlgorithmType
    {
        DynamicQ = 1,
        FixedQ = 0
    }
}
