/*
 * Converts a raw RSSI and phase reading into floats that are fixed at construction.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public sealed class TagExtParam
    {
        private readonly float mRssi;
        private readonly float mPhase;

        public TagExtParam(int rssi, int phase)
        {
            // RSSI arrives in tenths, e.g. -653 becomes -65.3.
            mRssi = (float)(rssi / 10.0);
            phase = phase & 0x7f;
            // Only the low 7 bits are kept, values above 64 wrap negative, and 64 maps to 180: 32
            // gives 90, 100 gives -78.75.
            mPhase = (float)((float)((phase > 64) ? (128 - phase) * -1 : phase) / 64.0 * 180.0);
        }

        public float getRssi()
        {
            return mRssi;
        }

        public float getPhase()
        {
            return mPhase;
        }

        public override String ToString()
        {
            return String.Format("{0:F2}, {1:F2}", mRssi, mPhase);
        }
    }
}
