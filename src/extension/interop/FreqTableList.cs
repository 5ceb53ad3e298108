/*
 * Exposes a frequency table to COM clients. The class derives from the module's FreqTableList and
 * implements IFreqTableList by forwarding each call unchanged to the base class, so storage,
 * indexing and sorting all happen in the base type.
 */
using System;
using System.Runtime.InteropServices;

using com.draderio.lib.module.rfid.uhf.parameters;

namespace com.draderio.lib.extension.interop
{
    [Guid("1A33E0AC-94C3-4BE9-B2D3-2936CCFEB04D")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class FreqTableList : module.rfid.uhf.parameters.FreqTableList, IFreqTableList
    {
        /// <summary>
        /// COM creation needs a public parameterless constructor, so this one passes two fixed
        /// zeros to the base constructor.
        /// </summary>
        public FreqTableList() : base(0, 0) { }

        #region IFreqTableList Members

        /// <summary>
        /// These explicit implementations are reachable only through an IFreqTableList reference,
        /// and calling through base ties each one to the base class method.
        /// </summary>
        int IFreqTableList.getCount()
        {
            return base.getCount();
        }
        int IFreqTableList.getSlot(int index)
        {
            return base.getSlot(index);
        }
        int IFreqTableList.getFrequency(int index)
        {
            return base.getFrequency(index);
        }
        string IFreqTableList.getFreqName(int index)
        {
            return base.getFreqName(index);
        }
        string[] IFreqTableList.getFreqNames()
        {
            return base.getFreqNames();
        }
        void IFreqTableList.setFrequency(int index, int freq)
        {
            base.setFrequency(index, freq);
        }
        bool IFreqTableList.isUsed(int index)
        {
            return base.isUsed(index);
        }
        void IFreqTableList.setUsed(int index, bool used)
        {
            base.setUsed(index, used);
        }
        long IFreqTableList.getTable()
        {
            return base.getTable();
        }
        void IFreqTableList.sort()
        {
            base.sort();
        }

        #endregion
    }
}
