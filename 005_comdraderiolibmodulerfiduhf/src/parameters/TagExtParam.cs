/*
 * Converts raw readings into floats: RSSI in tenths, and phase as a signed 7-bit value scaled to
 * degrees.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class TagExtParam
    {
        private readonly float mRssi;
        private readonly float mPhase;

        public TagExtParam(int rssi, int phase)
        {
            mRssi = (float)(rssi / 10.0);

            // Only the low 7 bits count. Values 0 to 64 map to 0 to 180, and 65 to 127 wrap
            // negative; for example, 96 gives -32/64*180 = -90.
            phase = phase & 0x7F;
            mPhase = (float)(((phase > 64) ? ((128 - phase) * -1) : (phase)) / 64.0 * 180.0);
        }

        public float getRssi() { return mRssi; }

        public float getPhase() { return mPhase; }

        public override string ToString()
        {
            return String.Format("{0:F2}, {1:F2}", mRssi, mPhase);
        }
    }
}
