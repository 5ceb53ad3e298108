/*
 * Builds a list of frequency slots from two 64-bit bitmaps: the mask picks which bit positions
 * become entries, and the table marks which of those entries are in use. Entries are reached by
 * list index, not by slot number, and each frequency starts at 0 until setFrequency fills it in.
 * getTable folds the used flags back into a bitmap keyed by slot, so sort changes which index
 * reaches which slot but not the bitmap. ToString prints that rebuilt bitmap beside the mask.
 */
using System;
using System.Collections.Generic;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class FreqTableList
    {
        private sealed class FreqTableItem
        {
            /// <summary>
            /// mSlot is the entry's bit position in both bitmaps and never changes; frequency and
            /// used flag can be changed later through the list index.
            /// </summary>
            public readonly int mSlot;
            public int mFreq;
            public bool mIsUsed;

            public FreqTableItem(int slot, bool used)
            {
                mSlot = slot;
                mFreq = 0;
                mIsUsed = used;
            }

            /// <summary>
            /// Picks the largest unit the value is strictly greater than and prints two decimals:
            /// 915250000 is over 1000000 but not over 1000000000, so it prints "915.25 MHz".
            /// Exactly 1000000 prints "1000.00 KHz", and an unset frequency prints "0.00 Hz".
            /// </summary>
            public string getFreqName()
            {
                string freqName = "";
                if (mFreq > 1000000000)
                    freqName = string.Format("{0:F2} GHz", (double)mFreq / 1000000000.0);
                else if (mFreq > 1000000)
                    freqName = string.Format("{0:F2} MHz", (double)mFreq / 1000000.0);
                else if (mFreq > 1000)
                    freqName = string.Format("{0:F2} KHz", (double)mFreq / 1000.0);
                else freqName = string.Format("{0:F2} Hz", mFreq);

                return freqName;
            }

            public override string ToString()
            {
                return string.Format("{0}, {1}, {2}", mSlot, mFreq, mIsUsed);
            }
        }

        private List<FreqTableItem> mTable;
        private long mMask;

        /// <summary>
        /// Only bits 0 to 49 are scanned, so mask bits 50 and above never produce entries.
        /// </summary>
        private static readonly int MAX_TABLE_COUNT = 50;

        /// <summary>
        /// Example: mask 0b0110 with table 0b0010 gives two entries in slot order, slot 1 marked
        /// used and slot 2 not used; table bits outside the mask are ignored.
        /// </summary>
        public FreqTableList(long table, long mask)
        {
            mMask = mask;
            mTable = new List<FreqTableItem>();

            long flag = 0;
            for (int i = 0; i < FreqTableList.MAX_TABLE_COUNT; i++)
            {
                // The 1L keeps the shift 64-bit; an int 1 would have its shift count reduced mod
                // 32, so slot 33 would test bit 1.
                flag = 1L << i;
                if ((mMask & flag) > 0)
                    mTable.Add(new FreqTableItem(i, ((table & flag) > 0)));
            }
        }

        public int getCount() { return mTable.Count; }

        /// <summary>
        /// Every index-based accessor here takes 0 to getCount() - 1; any other index makes the
        /// List throw ArgumentOutOfRangeException.
        /// </summary>
        public int getSlot(int index) { return mTable[index].mSlot; }

        public int getFrequency(int index) { return mTable[index].mFreq; }

        public string getFreqName(int index) { return mTable[index].getFreqName(); }

        public string[] getFreqNames()
        {
            string[] names = new string[mTable.Count];
            for (int i = 0; i < mTable.Count; i++)
                names[i] = mTable[i].getFreqName();
            return names;
        }

        public void setFrequency(int index, int freq)
        {
            mTable[index].mFreq = freq;
        }

        public bool isUsed(int index) { return mTable[index].mIsUsed; }

        public void setUsed(int index, bool used)
        {
            mTable[index].mIsUsed = used;
        }

        /// <summary>
        /// Rebuilds the bitmap from the listed slots marked used. With the example above it returns
        /// 0b0010, the used set.
        /// </summary>
        public long getTable()
        {
            long flags = 0;
            foreach (FreqTableItem item in mTable)
                if (item.mIsUsed) flags |= 1L << item.mSlot;
            return flags;
        }

        public void sort()
        {
            // Orders entries by ascending frequency. List.Sort is not stable, so entries with
            // equal frequencies, such as all 0 before setFrequency, may swap places.
            mTable.Sort((table1, table2) =>
            {
                if (table1.mFreq > table2.mFreq) return 1;
                else if (table1.mFreq < table2.mFreq) return -1;
                else return 0;
            });
        }

        public override string ToString()
        {
            // Both values print as 16 hex digits; the example above prints 0000000000000002,
            // 0000000000000006.
            return string.Format("{0:X16}, {1:X16}", getTable(), mMask);
        }
    }
}
