/*
 * Adapts the module's SelectMask6cParam for COM. Action, bank and target are public methods that
 * convert between interop enums and the module's enums, while the used flag, offset, pattern and
 * length are explicit ISelectMask6cParam members that forward to the base class. ISelnoFenMethod
 * passes instances of this class to move a whole select mask entry at once.
 */
using System.Runtime.InteropServices;

using com.draderio.lib.extension.interop.types;

namespace com.draderio.lib.extension.interop
{
    [Guid("CA687B5B-0EBD-4E27-B9DC-8E05A1C10506")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class SelectMask6cParam : module.rfid.uhf.parameters.SelectMask6cParam, ISelectMask6cParam
    {
        #region IMask6cParam Members

        /// <summary>
        /// Enum casts convert by numeric value, so each interop enum must keep the same values as
        /// its module counterpart, and no value is validated here.
        /// </summary>
        public Mask6cAction getAction()
        {
            return (Mask6cAction)base.getAction();
        }

        public void setAction(Mask6cAction action)
        {
            base.setAction((module.rfid.uhf.types.Mask6cAction)action);
        }

        public BankType getBank()
        {
            return (BankType)base.getBank();
        }

        public void setBank(BankType bank)
        {
            base.setBank((module.rfid.uhf.types.BankType)bank);
        }

        public Mask6cTarget getTarget()
        {
            return (Mask6cTarget)base.getTarget();
        }

        public void setTarget(Mask6cTarget target)
        {
            base.setTarget((module.rfid.uhf.types.Mask6cTarget)target);
        }

        #endregion

        #region ISelectMask6cParam Members

        /// <summary>
        /// clear is forwarded unchanged, so the base class decides what it resets.
        /// </summary>
        void ISelectMask6cParam.clear()
        {
            base.clear();
        }

        bool ISelectMask6cParam.isUsed()
        {
            return base.isUsed();
        }

        void ISelectMask6cParam.setUsed(bool used)
        {
            base.setUsed(used);
        }

        int ISelectMask6cParam.getOffset()
        {
            return base.getOffset();
        }


        /// <summary>
        /// Offset and length pass through as plain ints with no check at this level.
        /// </summary>
        void ISelectMask6cParam.setOffset(int offset)
        {
            base.setOffset(offset);
        }

        string ISelectMask6cParam.getPattern()
        {
            return base.getPattern();
        }

        void ISelectMask6cParam.setPattern(string pattern)
        {
            base.setPattern(pattern);
        }

        int ISelectMask6cParam.getLength()
        {
            return base.getLength();
        }

        void ISelectMask6cParam.setLength(int length)
        {
            base.setLength(length);
        }

        #endregion
    }
}
