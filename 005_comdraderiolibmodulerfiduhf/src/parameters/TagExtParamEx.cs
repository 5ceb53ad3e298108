/*
 * Converts raw RSSI and phase the same way as TagExtParam, and also turns a frequency in Hz into
 * MHz.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class TagExtParamEx
    {
        private readonly float mRssi;
        private readonly float mPhase;
        private readonly float mFreq;

        public TagExtParamEx(int rssi, int phase, int freq)
        {
            mRssi = (float)(rssi / 10.0);

            // Phase 64 maps to +180, while 65 wraps to -63/64*180 = -177.1875.
            phase = phase & 0x7F;
            mPhase = (float)(((phase > 64) ? ((128 - phase) * -1) : (phase)) / 64.0 * 180.0);

            // The division is single-precision. For example, 917300000 becomes about 917.3, which
            // ToString rounds to two decimals.
            mFreq = freq / 1000000.0f;
        }

        public float getRssi() { return mRssi; }

        public float getPhase() { return mPhase; }

        public float getFrequency() { return mFreq; }

        public override string ToString()
        {
            return String.Format("{0:F2}, {1:F2}, {2:F2}", mRssi, mPhase, mFreq);
        }
    }
}
