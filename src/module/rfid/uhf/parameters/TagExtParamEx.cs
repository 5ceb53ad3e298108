/*
 * Same RSSI and phase conversion as TagExtParam, plus a frequency value, all fixed at
 * construction.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public sealed class TagExtParamEx
    {
        private readonly float mRssi;
        private readonly float mPhase;
        private readonly float mFreq;

        public TagExtParamEx(int rssi, int phase, int freq)
        {
            mRssi = (float)(rssi / 10.0);
            phase = phase & 0x7f;
            // 0 to 64 scale linearly to 0 to 180, while 65 to 127 wrap to negative values, e.g. 96
            // gives -90.
            mPhase = (float)((float)((phase > 64) ? (128 - phase) * -1 : phase) / 64.0 * 180.0);
            // Divided by one million, e.g. 920250000 becomes 920.25.
            mFreq = freq / 1000000.0f;
        }

        public float getRssi()
        { 
            return mRssi;
        }

        public float getPhase()
        {
            return mPhase;
        }

        public float getFrequency()
        {
            return mFreq;
        }

        public override string ToString()
        {
            // Prints each value rounded to two decimals.
            return String.Format("{0:F2}, {1:F2}, {2:F2}", mRssi, mPhase, mFreq);
        }
    }
}
