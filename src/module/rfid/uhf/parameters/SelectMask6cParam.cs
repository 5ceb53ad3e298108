using System;
using System.Collections.Generic;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    /// <summary>
    /// Holds one Gen2 select-mask setting; a default instance is unused, targets SL with action AB,
    /// and masks nothing in the EPC bank.
    /// </summary>
    public class SelectMask6cParam
    {
        private bool mIsUsed;
        private types.Mask6cTarget mTarget; //3 bits
        private types.Mask6cAction mAction; //3 bits
        private types.BankType mBank; //(2bits)
        private int mOffset; //word
        private String mPattern; //little endian
        private int mLength; //bit

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectMask6cParam()
        {
            clear();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="used">true if parameter is used</param>
        /// <param name="target">target session number</param>
        /// <param name="action">action type</param>
        /// <param name="bank">bank type</param>
        /// <param name="offset">data word offset(unit : 2byte)</param>
        /// <param name="pattern">pattern(little endian) string (hex)</param>
        /// <param name="length">pattern length(unit : bit)</param>
        public SelectMask6cParam(bool used, types.Mask6cTarget target, types.Mask6cAction action, types.BankType bank, int offset, String pattern, int length)
        {
            mIsUsed = used;
            mTarget = target;
            mAction = action;
            // A bank value of 0 is stored as EPC, so bank 0 can never be selected through this
            // class.
            mBank = (bank == 0) ? types.BankType.EPC : bank;
            mOffset = offset;
            mPattern = pattern;
            mLength = length;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="used">true if parameter is used</param>
        /// <param name="target">target session number</param>
        /// <param name="action">action type</param>
        /// <param name="bank">bank type</param>
        /// <param name="offset">data word offset(unit : 2byte)</param>
        /// <param name="pattern">KeyValue data( key - pattern(little endian), value - length(bit) )</param>
        public SelectMask6cParam(bool used, types.Mask6cTarget target, types.Mask6cAction action, types.BankType bank, int offset, KeyValuePair<String, int> pattern)
        {
            mIsUsed = used;
            mTarget = target;
            mAction = action;
            // Same rule as the other constructor: bank 0 falls back to EPC.
            mBank = (bank == 0) ? types.BankType.EPC : bank;
            mOffset = offset;
            // The key is the hex pattern and the value its length in bits; the two are taken as
            // given and not checked against each other.
            mPattern = pattern.Key;
            mLength = pattern.Value;
        }

        /// <summary>
        /// Copy data
        /// </summary>
        /// <param name="param">Data container</param>
        public void copy(SelectMask6cParam param)
        {
            // Copies field by field through the getters, so a stored bank of 0 in the source still
            // arrives here as EPC.
            mIsUsed = param.isUsed();
            mTarget = param.getTarget();
            mAction = param.getAction();
            // The getter already maps 0 to EPC; the extra check keeps this copy consistent even if
            // that getter changes.
            mBank = (param.getBank() == 0) ? types.BankType.EPC : param.getBank();
            mOffset = param.getOffset();
            mPattern = param.getPattern();
            mLength = param.getLength();
        }

        /// <summary>
        /// Initialize parameter
        /// </summary>
        public void clear()
        {
            mIsUsed = false;
            mTarget = types.Mask6cTarget.SL;
            mAction = types.Mask6cAction.AB;
            mBank = types.BankType.EPC;
            mOffset = 0;
            // Empty pattern with zero length means no bits are compared.
            mPattern = "";
            mLength = 0;
        }

        /// <summary>
        /// Whether this parameter is used or not.
        /// </summary>
        /// <returns>true if used</returns>
        public bool isUsed()
        {
            return mIsUsed;
        }

        /// <summary>
        /// Set used state of this parameter
        /// </summary>
        /// <param name="used">true if used</param>
        public void setUsed(bool used)
        {
            mIsUsed = used;
        }

        /// <summary>
        /// Get target value (0~5)
        /// </summary>
        /// <returns>target value</returns>
        public types.Mask6cTarget getTarget()
        {
            return mTarget;
        }

        /// <summary>
        /// Set target value (0~5)
        /// </summary>
        /// <param name="target">target value (0~5)</param>
        public void setTarget(types.Mask6cTarget target)
        {
            mTarget = target;
        }

        /// <summary>
        /// Get action value(0~7)
        /// </summary>
        /// <returns>action value</returns>
        public types.Mask6cAction getAction()
        {
            return mAction;
        }

        /// <summary>
        /// Set action value (0~7)
        /// </summary>
        /// <param name="action">action value (0~7)</param>
        public void setAction(types.Mask6cAction action)
        {
            mAction = action;
        }

        /// <summary>
        /// Get mask bank value
        /// </summary>
        /// <returns>mask bank value</returns>
        public types.BankType getBank()
        {
            // Falls back to EPC again so callers never see bank 0, even if the field was set some
            // other way.
            return (mBank != 0) ? mBank : types.BankType.EPC;
        }

        /// <summary>
        /// Set mask bank value
        /// </summary>
        /// <param name="bank">mask bank value</param>
        public void setBank(types.BankType bank)
        {
            // Same bank 0 to EPC rule as the constructors and copy.
            mBank = (bank == 0) ? types.BankType.EPC : bank;
        }

        /// <summary>
        /// Get mask offset value (unit : 2byte)
        /// </summary>
        /// <returns>mask offset value</returns>
        public int getOffset()
        {
            return mOffset;
        }

        /// <summary>
        /// Set mask offset value (unit : 2byte)
        /// </summary>
        /// <param name="offset">mask offset value</param>
        public void setOffset(int offset)
        {
            this.mOffset = offset;
        }

        /// <summary>
        /// Get pattern(little endian) string
        /// </summary>
        /// <returns>pattern string</returns>
        public String getPattern()
        {
            return mPattern;
        }

        /// <summary>
        /// Set pattern(little endian) string
        /// </summary>
        /// <param name="pattern">pattern string</param>
        public void setPattern(String pattern)
        {
            // Length is not updated here; setLength must be called to keep the bit count matching
            // the new pattern.
            this.mPattern = pattern;
        }

        /// <summary>
        /// Get pattern length value(unit : bit)
        /// </summary>
        /// <returns>pattern length</returns>
        public int getLength()
        {
            return mLength;
        }

        /// <summary>
        /// Set pattern length value(unit : bit)
        /// </summary>
        /// <param name="length">pattern length</param>
        public void setLength(int length)
        {
            mLength = length;
        }

        /// <summary>
        /// Convert parameter info to string
        /// </summary>
        /// <returns>parameter string</returns>
        public override String ToString()
        {
            // Pattern is wrapped in brackets so an empty pattern still shows as [] in logs.
            return String.Format("{0}, {1}, {2}, {3}, {4}, [{5}], {6}",
            mIsUsed,
            mTarget,
            mAction,
            mBank,
            mOffset,
            mPattern,
            mLength);
        }
    }
}
