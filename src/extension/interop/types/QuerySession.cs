/*
 * COM enum of four sessions whose values match their digits, from S0 at 0 to S3 at 3.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("0216EA45-9B48-48D2-9441-69940E7E393A"), ComVisible(true)]
    public enum QuerySession
    {
        S0 = 0,
        S1 = 1,
        S2 = 2,
        S3 = 3,
    }
}
