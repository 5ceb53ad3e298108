/*
 * Holds an offset, a length and a pattern string as one mutable value. Getters and setters are
 * given for each, and ToString prints them as offset, bracketed pattern, length.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class EpcMaskParam
    {
        private int mOffset = 0;
        private string mPattern = "";
        private int mLength = 0;

        public EpcMaskParam()
        {
            mOffset = 0;
            mPattern = "";
            mLength = 0;
        }

        /// <summary>
        /// Arguments come in the order offset, length, pattern, which differs from the order
        /// ToString prints them. The pattern is stored as given without any check.
        /// </summary>
        public EpcMaskParam(int offset, int length, string pattern)
        {
            mOffset = offset;
            mPattern = pattern;
            mLength = length;
        }

        public int getOffset() { return mOffset; }

        public void setOffset(int offset) { mOffset = offset; }

        public string getPattern() { return mPattern; }

        public void setPattern(string pattern) { mPattern = pattern; }

        public int getLength() { return mLength; }

        public void setLength(int length) { mLength = length; }

        public override string ToString()
        {
            return String.Format("{0}, [{1}], {2}", mOffset, mPattern, mLength);
        }
    }
}
