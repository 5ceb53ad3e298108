/*
 * Holds one LockState for each of five tag areas (kill password, access password, EPC, TID and
 * user) in a fixed array order, and packs them into integers. getAction and getMask join each
 * state's two-bit action or mask value, read through the LockState extensions. getLock and
 * getUnlock set one bit for each area whose state is Lock or Unlock. In every packed value the
 * kill password sits in the highest position and the user area in the lowest.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class Lock6cParam
    {
        /// <summary>
        /// These indices fix the packing order. Index 0 ends up shifted furthest left and index 4
        /// ends up in the lowest bits.
        /// </summary>
        private static readonly int KILL_PASSWORD = 0;
        private static readonly int ACCESS_PASSWORD = 1;
        private static readonly int EPC = 2;
        private static readonly int TID = 3;
        private static readonly int USER = 4;
        private static readonly int MAX_LOCK = 5;

        private readonly LockState[] mLocks;

        /// <summary>
        /// Elements hold the enum's default value until a setter assigns them.
        /// </summary>
        public Lock6cParam()
        {
            mLocks = new LockState[MAX_LOCK];
        }

        public Lock6cParam(LockState killPassword, LockState accessPassword, LockState epc, LockState tid, LockState user)
        {
            mLocks = new LockState[5] { killPassword, accessPassword, epc, tid, user };
        }

        public LockState getKillPassword() { return mLocks[KILL_PASSWORD]; }

        public void setKillPassword(LockState value) { mLocks[KILL_PASSWORD] = value; }

        public LockState getAccessPassword() { return mLocks[ACCESS_PASSWORD]; }

        public void setAccessPassword(LockState value) { mLocks[ACCESS_PASSWORD] = value; }

        public LockState getEpc() { return mLocks[EPC]; }

        public void setEpc(LockState value) { mLocks[EPC] = value; }

        public LockState getTid() { return mLocks[TID]; }

        public void setTid(LockState value) { mLocks[TID] = value; }

        public LockState getUser() { return mLocks[USER]; }

        public void setUser(LockState value) { mLocks[USER] = value; }

        /// <summary>
        /// Builds a 10-bit value from two bits per area. For example, if the kill password's action
        /// is 2 and every other area's action is 0, the result is 2 &lt;&lt; 8 = 512.
        /// </summary>
        public int getAction()
        {
            int val = 0;
            int action = 0;

            for (int i = 0; i < MAX_LOCK; i++)
            {
                // The shift happens before the OR, so the last area, user, ends in bits 0 and 1.
                val <<= 2;
                action = mLocks[i].getAction();
                val |= action;
            }

            return val;
        }

        public int getMask()
        {
            int val = 0;
            int mask = 0;

            for (int i = 0; i < MAX_LOCK; i++)
            {
                val <<= 2;
                mask = mLocks[i].getMask();
                val |= mask;
            }

            return val;
        }

        /// <summary>
        /// Builds a 5-bit value. For example, if the kill password is Lock and no other area is,
        /// the result is 0b10000 = 16.
        /// </summary>
        public int getLock()
        {
            int val = 0;
            int bit = 0;

            for (int i = 0; i < MAX_LOCK; i++)
            {
                val <<= 1;
                bit = (mLocks[i] == LockState.Lock) ? 1 : 0;
                val |= bit;
            }

            return val;
        }

        /// <summary>
        /// A state that is neither Lock nor Unlock adds 0 here and 0 in getLock.
        /// </summary>
        public int getUnlock()
        {
            int val = 0;
            int bit = 0;

            for (int i = 0; i < MAX_LOCK; i++)
            {
                val <<= 1;
                bit = (mLocks[i] == LockState.Unlock) ? 1 : 0;
                val |= bit;
            }

            return val;
        }

        public override string ToString()
        {
            return String.Format("{0}, {1}, {2}, {3}, {4}", mLocks[0], mLocks[1], mLocks[2], mLocks[3], mLocks[4]);
        }
    }
}
