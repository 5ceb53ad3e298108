/*
 * COM enum of five targets: S0 to S3 take their digit as their value, and SL follows as 4.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("BF6C916A-C140-49F1-9CC0-497C2DB253A7"), ComVisible(true)]
    public enum Mask6cTarget
    {
        S0 = 0,
        S1 = 1,
        S2 = 2,
        S3 = 3,
        SL = 4
    }
}
