/*
 * Adapts the module's SymbolStateList of barcode symbol types and used flags for COM, converting
 * between interop and module BarcodeType values. add and getType cast single entries, addAll
 * copies a whole list across, and the ISymbolStateList members forward count, used flags and
 * clearing to the base class.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

using com.draderio.lib.extension.interop.types;

namespace com.draderio.lib.extension.interop
{
    [Guid("921F554C-F402-497A-9229-B92FDD8A0101")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SymbolStateList : module.barcode.parameters.SymbolStateList, ISymbolStateList
    {
        #region SymbolStateList Members

        public void add(BarcodeType type, bool used)
        {
            base.add((module.barcode.types.BarcodeType)type, used);
        }

        /// <summary>
        /// Builds a separate module list from the argument, one entry at a time, then appends it
        /// with a single base.addAll call. For a two-entry list, the loop adds indices 0 and 1 and
        /// then appends once. Any exception, including one from a null argument, is traced and
        /// returns false. A failure inside the copy loop leaves this list unchanged, because
        /// base.addAll has not run yet.
        /// </summary>
        public bool addAll(SymbolStateList list)
        {
            module.barcode.parameters.SymbolStateList parameter = new module.barcode.parameters.SymbolStateList();
            try
            {
                for (int i = 0; i < list.getCount(); i++)
                {
                    parameter.add((module.barcode.types.BarcodeType)list.getType(i), list.getUsed(i));
                }

                base.addAll(parameter);

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("SymbolStateList, addAll, " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Casting by numeric value ties the interop BarcodeType to the module enum's values, and
        /// this method hides the base getType for callers holding this class.
        /// </summary>
        public BarcodeType getType(int position)
        {
            return (BarcodeType)base.getType(position);
        }
        #endregion

        public SymbolStateList() : base() { }

        #region ISymbolStateList Members

        int ISymbolStateList.getCount()
        {
            return base.getCount();
        }
        bool ISymbolStateList.getUsed(int index)
        {
            return base.getUsed(index);
        }
        void ISymbolStateList.setUsed(int index, bool used)
        {
            base.setUsed(index, used);
        }
        void ISymbolStateList.clear()
        {
            base.clear();
        }
        #endregion
    }
}
