/*
 * Builds an editable list of frequency slots from two 64-bit bit fields. The mask picks which of
 * bit positions 0 to 49 become entries, and the table bit at the same position sets each entry's
 * starting used flag. Each entry keeps its slot number, so after sort reorders the list, the
 * index-based accessors address list positions while getTable still rebuilds the bit field from
 * slot numbers. Frequencies start at zero and are filled in through setFrequency. getFreqName
 * formats each frequency with a unit.
 */
using System;
using System.Collections.Generic;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class FreqTableList
    {
        /// <summary>
        /// Only mask bits 0 to 49 are read, so higher mask bits never produce entries.
        /// </summary>
        private static readonly int MAX_TABLE_COUNT = 50;

        private List<FreqTableItem> mTable;
        private long mMask;

        /// <summary>
        /// Entries are added in ascending slot order. For example, mask 0b1011 with table 0b0010
        /// gives slots 0, 1 and 3, with only slot 1 marked used.
        /// </summary>
        public FreqTableList(long table, long mask)
        {
            mMask = mask;

            mTable = new List<FreqTableItem>();

            long bits = 0;

            for (int i = 0; i < MAX_TABLE_COUNT; i++)
            {
                bits = 1L << i;

                // i stays below 50, so bits never reaches the sign bit and the > 0 test acts as a
                // nonzero test.
                if ((mMask & bits) > 0)
                {
                    mTable.Add(new FreqTableItem(i, (table & bits) > 0));
                }
            }
        }

        public int getCount()
        {
            return mTable.Count;
        }

        /// <summary>
        /// index is the list position, not the slot number. An out-of-range index makes the List
        /// indexer throw ArgumentOutOfRangeException, and the other index-based accessors behave
        /// the same way.
        /// </summary>
        public int getSlot(int index)
        {
            return mTable[index].mSlot;
        }

        public int getFrequency(int index)
        {
            return mTable[index].mFreq;
        }

        public String getFreqName(int index)
        {
            return mTable[index].getFreqName();
        }

        public String[] getFreqNames()
        {
            String[] names = new String[mTable.Count];

            for (int i = 0; i < mTable.Count; i++)
            {
                names[i] = mTable[i].getFreqName();
            }

            return names;
        }

        public void setFrequency(int index, int freq)
        {
            mTable[index].mFreq = freq;
        }

        public bool isUsed(int index)
        {
            return mTable[index].mIsUsed;
        }

        public void setUsed(int index, bool used)
        {
            mTable[index].mIsUsed = used;
        }

        /// <summary>
        /// Sets one bit per used slot held in the list, shifted by its slot number rather than its list
        /// position.
        /// </summary>
        public long getTable()
        {
            long val = 0;

            foreach (FreqTableItem item in mTable)
            {
                if (item.mIsUsed)
                {
                    val |= 1L << item.mSlot;
                }
            }

            return val;
        }

        /// <summary>
        /// Sorts by ascending frequency. List.Sort is not stable, so entries with equal
        /// frequencies, such as the zeros before any setFrequency, may change their relative order.
        /// </summary>
        public void sort()
        {
            mTable.Sort((table1, table2) => 
            {
                if (table1.mFreq > table2.mFreq)
                {
                    return 1;
                }
                else if (table1.mFreq < table2.mFreq)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
            );
        }

        public override string ToString()
        {
            // Prints the used-slot bits from getTable and the mask, each as 16 hex digits.
            return String.Format("{0:X16}, {1:X16}", getTable(), mMask);
        }

        private class FreqTableItem
        {
            public readonly int mSlot;
            public int mFreq;
            public bool mIsUsed;

            public FreqTableItem(int slot, bool used)
            {
                mSlot = slot;
                mFreq = 0;
                mIsUsed = used;
            }

            public String getFreqName()
            {
                String name = "";

                // Each test uses strict greater-than, so a value exactly on a boundary falls to
                // the smaller unit. For example, 1000000 prints as 1000.00 KHz, while 915250000
                // prints as 915.25 MHz.
                if (mFreq > 1000000000)
                {
                    name = String.Format("{0:F2} GHz", (mFreq / 1000000000.0));
                }
                else if (mFreq > 1000000)
                {
                    name = String.Format("{0:F2} MHz", (mFreq / 1000000.0));
                }
                else if (mFreq > 1000)
                {
                    name = String.Format("{0:F2} KHz", (mFreq / 1000.0));
                }
                else
                {
                    // The plain int is formatted with F2, so 500 prints as 500.00 Hz.
                    name = String.Format("{0:F2} Hz", (mFreq));
                }

                return name;
            }

            public override string ToString()
            {
                return String.Format("{0}, {1}, {2}", mSlot, mFreq, mIsUsed);
            }
        }

    }
}
