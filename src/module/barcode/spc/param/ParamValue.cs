/*
 * Pairs a parameter name with an integer value, storing flags as 1 or 0 and reading any positive
 * value back as true.
 */
using System;

using com.draderio.lib.util.collections;

namespace com.draderio.lib.module.barcode.spc.param
{
    public sealed class ParamValue
    {
        private ParamName mName;
        private int mValue;

        /// <summary>
        /// Defaults to the Unknown name with value 0.
        /// </summary>
        public ParamValue() 
        {
            mName = ParamName.Unknown;
            mValue = 0;
        }

        public ParamValue(ParamName name)
        {
            mName = name;
            mValue = 0;
        }

        public ParamValue(ParamName name, int value)
        {
            mName = name;
            mValue = value;
        }

        public ParamValue(ParamName name, bool enabled)
        {
            mName = name;
            mValue = enabled ? 1 : 0;
        }

        public ParamName Name
        {
            get { return mName; }
        }

        public int Value
        {
            get { return mValue; }
        }

        /// <summary>
        /// Only values above zero count as true, so a negative value such as -1 reads as false.
        /// </summary>
        public bool Boolean
        {
            get { return mValue > 0; }
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", mName, mValue);
        }
    }
}
