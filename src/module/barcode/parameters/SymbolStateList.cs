/*
 * Keeps an ordered list of barcode types, each with a flag saying whether it is used, addressed by
 * zero-based position. Entries are appended with add or addAll and read or toggled by position,
 * and duplicates are allowed.
 */
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.util.diagnotics;
using System.Collections.Generic;

namespace com.draderio.lib.module.barcode.parameters
{
    public class SymbolStateList
    {
        private static readonly string TAG = typeof(SymbolStateList).Name;

        /// <summary>
        /// Mutable entry; because it is a class, lists hold references to it rather than copies.
        /// </summary>
        private sealed class BarcodeParamItem
        {
            public BarcodeType mType;
            public bool mIsUsed;

            public BarcodeParamItem(BarcodeType type, bool used)
            {
                mType = type;
                mIsUsed = used;
            }
        }

        private List<BarcodeParamItem> mTable;

        public SymbolStateList()
        {
            mTable = new List<BarcodeParamItem>();
        }

        public int getCount()
        {
            return mTable.Count;
        }

        public BarcodeType getType(int position)
        {
            return mTable[position].mType;
        }

        public bool getUsed(int position)
        {
            return mTable[position].mIsUsed;
        }

        public void setUsed(int position, bool used)
        {
            mTable[position].mIsUsed = used;
        }

        public void clear()
        {
            mTable.Clear();
        }

        public void add(BarcodeType type, bool used)
        {
            mTable.Add(new BarcodeParamItem(type, used));
        }

        /// <summary>
        /// Appends the other list's entry objects themselves, so a later setUsed on either list
        /// changes the shared entry seen by both.
        /// </summary>
        public void addAll(SymbolStateList list)
        {
            mTable.AddRange(list.mTable);
        }
    }
}
