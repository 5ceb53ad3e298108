/*
 * Holds the lowest and highest power values that ATRfidUhf.getPowerRange reports; both default to
 * 0, and nothing checks that the minimum is not above the maximum.
 */
namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class PowerRange
    {
        private int mMin;
        private int mMax;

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
            // Prints minimum then maximum, so a range of 5 to 30 prints as "5, 30".
            return string.Format("{0}, {1}", mMin, mMax);
        }
    }
}
