/*
 * Declares the late-bound dispatch interface COM clients use for a frequency table, indexed by
 * position, with a slot, frequency, name and used flag for each entry, plus access to the whole
 * table and sorting.
 */
using System.Runtime.InteropServices;

namespace com.draderio.lib.extension.interop
{
	[Guid("5F17B8A3-D506-401A-B78D-0BDF5153B608")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFreqTableList
    {
        /// <summary>
        /// Scripts bind by these DispId values, so changing one breaks existing callers.
        /// </summary>
        [DispId(0x20060001)]
        int getCount();

        [DispId(0x20060002)]
        int getSlot(int index);

        [DispId(0x20060003)]
        int getFrequency(int index);

        [DispId(0x20060004)]
        string getFreqName(int index);

        [DispId(0x20060005)]
        string[] getFreqNames();

        [DispId(0x20060006)]
        void setFrequency(int index, int freq);

        [DispId(0x20060007)]
        bool isUsed(int index);

        [DispId(0x20060008)]
        void setUsed(int index, bool used);

        [DispId(0x20060009)]
        long getTable();

        [DispId(0x2006000A)]
        void sort();
    }
}
