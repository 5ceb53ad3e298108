/*
 * Stores a minimum and a maximum integer as a mutable pair, with a "min, max" ToString. The
 * constructor and setters accept any values, including a minimum above the maximum.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class PowerRange
    {
        private int mMin = 0;
        private int mMax = 0;

        public PowerRange()
        {
            mMin = 0;
            mMax = 0;
        }

        public PowerRange(int min, int max)
        {
            mMin = min;
            mMax = max;
        }

        public int getMin() { return mMin; }

        public void setMin(int min) { mMin = min; }

        public int getMax() { return mMax; }

        public void setMax(int max) { mMax = max; }

        public override string ToString()
        {
            return String.Format("{0}, {1}", mMin, mMax);
        }
    }
}
