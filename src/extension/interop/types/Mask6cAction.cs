/*
 * COM enum of eight action codes that uses every value from 0 to 7 once; members are listed
 * alphabetically rather than by value.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("8DB3F861-D460-42CF-9354-C45B8D0C9B76"), ComVisible(true)]
    public enum Mask6cAction
    {
        AB = 0,
        AN = 1,
        BA = 4,
        BN = 5,
        MN = 3,
        NA = 6,
        NB = 2,
        NM = 7
    }
}
