/*
 * COM enum of regional band settings that uses every value from 0 through 0x1a (26) exactly once.
 * Unknown is set to -1, which places it outside that range. Because Korea holds zero, an unset
 * value reads as Korea rather than Unknown.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("4E6ABF67-8EC2-49AF-B933-7412BB159F44"), ComVisible(true)]
    public enum GlobalBandType
    {
        Australia = 14,
        Brazil = 5,
        China = 3,
        Europe = 1,
        Europe_B1 = 0x17,
        Europe_B2 = 0x18,
        Europe_B3 = 0x19,
        Hongkong = 7,
        India = 10,
        Indonesia = 11,
        Israel = 13,
        Japan1W = 8,
        Japan125mW = 12,
        Japan250mW = 9,
        Korea = 0,
        Malaysia = 6,
        Morocco = 0x16,
        Newzealand = 15,
        NorthAmerica = 2,
        Peru = 0x1a,
        Philippines = 0x10,
        Singapore = 0x11,
        SouthAfrica = 0x15,
        Taiwan = 4,
        Thailand = 0x12,
        Unknown = -1,
        Uruguay = 0x13,
        Vietnam = 20
    }
}
