/*
 * Holds one PermalockState for each of five tag areas and packs them into integers, using the same
 * kill-password-first order as Lock6cParam. getAction and getMask join each state's two-bit
 * attribute value into a 10-bit result. getPermalock sets one bit for each area whose state is
 * PermalLock, with the user area in bit 0.
 */
using System;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class PermaLock6cParam
    {
        private static readonly int KILL_PASSWORD = 0;
        private static readonly int ACCESS_PASSWORD = 1;
        private static readonly int EPC = 2;
        private static readonly int TID = 3;
        private static readonly int USER = 4;
        private static readonly int MAX_LOCK = 5;

        private readonly PermalockState[] mLocks;

        /// <summary>
        /// Elements hold the enum's default value until a setter assigns them.
        /// </summary>
        public PermaLock6cParam()
        {
            mLocks = new PermalockState[MAX_LOCK];
        }

        public PermaLock6cParam(PermalockState killPassword, PermalockState accessPassword, PermalockState epc, PermalockState tid, PermalockState user)
        {
            mLocks = new PermalockState[5] { killPassword, accessPassword, epc, tid, user };
        }

        public PermalockState getKillPassword() { return mLocks[KILL_PASSWORD]; }

        public void setKillPassword(PermalockState value) { mLocks[KILL_PASSWORD] = value; }

        public PermalockState getAccessPassword() { return mLocks[ACCESS_PASSWORD]; }

        public void setAccessPassword(PermalockState value) { mLocks[ACCESS_PASSWORD] = value; }

        public PermalockState getEpc() { return mLocks[EPC]; }

        public void setEpc(PermalockState value) { mLocks[EPC] = value; }

        public PermalockState getTid() { return mLocks[TID]; }

        public void setTid(PermalockState value) { mLocks[TID] = value; }

        public PermalockState getUser() { return mLocks[USER]; }

        public void setUser(PermalockState value) { mLocks[USER] = value; }

        /// <summary>
        /// For example, if only the EPC area has action 3, the result is 3 &lt;&lt; 4 = 48, because
        /// index 2 is shifted twice more after it is added.
        /// </summary>
        public int getAction()
        {
            int val = 0;
            int action = 0;

            for (int i = 0; i < MAX_LOCK; i++)
            {
                val <<= 2;
                action = mLocks[i].getAction();
                val |= action;
            }

            return val;
        }

        /// <summary>
        /// A state with no attribute adds 0 in its two bits.
        /// </summary>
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
        /// For example, if the kill password and the user area are both PermalLock, the result is
        /// 0b10001 = 17.
        /// </summary>
        public int getPermalock()
        {
            int val = 0;
            int bit = 0;

            for (int i = 0; i < MAX_LOCK; i++)
            {
                val <<= 1;
                bit = (mLocks[i] == PermalockState.PermalLock) ? 1 : 0;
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
