/*
 * Pairs a select-filter pattern string with a length for ATRfidUhf's get and
 * setSelectMask6cPattern; the three constructors differ only in how the two values arrive, and
 * neither value is checked.
 */
using System.Collections.Generic;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class Mask6cPattern
    {
        private string mPattern;
        private int mLength;

        public Mask6cPattern()
        {
            mPattern = "";
            mLength = 0;
        }

        /// <summary>
        /// The pair's key becomes the pattern and its value the length.
        /// </summary>
        public Mask6cPattern(KeyValuePair<string,int> value)
        {
            mPattern = value.Key;
            mLength = value.Value;
        }

        public Mask6cPattern(string pattern, int length)
        {
            mPattern = pattern;
            mLength = length;
        }

        public string getPattern() { return mPattern; }
        public void setPattern(string pattern) { mPattern = pattern; }
        public int getLength() { return mLength; }
        public void setLength(int length) { mLength = length; }

        public override string ToString()
        {
            return string.Format("[{0}], {1}", mPattern, mLength);
        }
    }
}
