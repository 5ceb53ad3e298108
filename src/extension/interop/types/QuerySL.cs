/*
 * COM enum of four values: NotUsed is zero, SL is 1, NotSL is 2 and All is 3.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("541AB1BB-27E7-4AAD-A121-A3F58A03FA61"), ComVisible(true)]
    public enum QuerySL
    {
        All = 3,
        NotSL = 2,
        NotUsed = 0,
        SL = 1
    }
}
