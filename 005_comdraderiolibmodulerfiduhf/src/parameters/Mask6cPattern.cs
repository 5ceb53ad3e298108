/*
 * Pairs a pattern string with an integer length as one mutable value. It can be built empty, from
 * the two values, or from a KeyValuePair whose key is the pattern and whose value is the length.
 */
using System;
using System.Collections.Generic;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class Mask6cPattern
    {
        private String mPattern = "";
        private int mLength = 0;

        public Mask6cPattern()
        {
            mPattern = "";
            mLength = 0;
        }

        /// <summary>
        /// A default KeyValuePair gives a null pattern and length 0, and ToString then prints "[],
        /// 0".
        /// </summary>
        public Mask6cPattern(KeyValuePair<string, int> value)
        {
            mPattern = value.Key;
            mLength = value.Value;
        }

        public Mask6cPattern(String pattern, int length)
        {
            mPattern = pattern;
            mLength = length;
        }

        public String getPattern() { return mPattern; }

        public void setPattern(String pattern) { mPattern = pattern; }

        public int getLength() { return mLength; }

        public void setLength(int length) { mLength = length; }

        public override string ToString()
        {
            return string.Format("[{0}], {1}", mPattern, mLength);
        }
    }
}
