/*
 * Holds one PermalockState for each of five tag areas, in the fixed order kill password, access
 * password, EPC, TID, user, and packs them into integers for ATRfidUhf.permaLock6c. getAction and
 * getMask give two bits per area and getPermalock one bit per area, with the kill password in the
 * highest position. The default constructor leaves every area NoChanged, the enum's zero value.
 */
namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class PermaLock6cParam
    {
        /// <summary>
        /// These indices also set the bit order: index 0 ends up shifted furthest left in every
        /// packed value.
        /// </summary>
        private static readonly int KILL_PASSWORD = 0;
        private static readonly int ACCESS_PASSWORD = 1;
        private static readonly int EPC = 2;
        private static readonly int TID = 3;
        private static readonly int USER = 4;
        private static readonly int MAX_LOCK = 5;

        private PermalockState[] mLocks;

        public PermaLock6cParam()
        {
            mLocks = new PermalockState[MAX_LOCK];
        }

        public PermaLock6cParam(PermalockState killPassword, PermalockState accessPassword,
            PermalockState epc, PermalockState tid, PermalockState user)
        {
            mLocks = new PermalockState[]{
                killPassword,
                accessPassword,
                epc,
                tid,
                user,
            };
        }

        public PermalockState getKillPassword()
        {
            return mLocks[KILL_PASSWORD];
        }

        public void setKillPassword(PermalockState value)
        {
            mLocks[KILL_PASSWORD] = value;
        }

        public PermalockState getAccessPassword()
        {
            return mLocks[ACCESS_PASSWORD];
        }

        public void setAccessPassword(PermalockState value)
        {
            mLocks[ACCESS_PASSWORD] = value;
        }

        public PermalockState getEpc()
        {
            return mLocks[EPC];
        }

        public void setEpc(PermalockState value)
        {
            mLocks[EPC] = value;
        }

        public PermalockState getTid()
        {
            return mLocks[TID];
        }

        public void setTid(PermalockState value)
        {
            mLocks[TID] = value;
        }

        public PermalockState getUser()
        {
            return mLocks[USER];
        }

        public void setUser(PermalockState value)
        {
            mLocks[USER] = value;
        }

        /// <summary>
        /// Each pass shifts left two bits and ORs in the next area's action code, filling 10 bits.
        /// Example: PermalLock on TID and user gives codes 0, 0, 0, 3, 3; the last two passes build
        /// 3, then 15.
        /// </summary>
        public int getAction()
        {
            int action = 0;
            int value = 0;
            for (int i = 0; i < MAX_LOCK; i++)
            {
                action <<= 2;
                // The code comes from the LockStateDescriptionAttribute on the enum member and is
                // read by reflection on every call.
                value = mLocks[i].getAction();
                action |= value;
            }
            return action;
        }

        /// <summary>
        /// Packs mask codes the same way; the example above gives 15 here as well, since
        /// PermalLock's mask is also 3.
        /// </summary>
        public int getMask()
        {
            int mask = 0;
            int value = 0;
            for (int i = 0; i < MAX_LOCK; i++)
            {
                mask <<= 2;
                value = mLocks[i].getMask();
                mask |= value;
            }
            return mask;
        }

        /// <summary>
        /// Sets one bit per area that is PermalLock; TID and user give 0b00011, which is 3.
        /// </summary>
        public int getPermalock()
        {
            int lockChk = 0;
            int value = 0;
            for (int i = 0; i < MAX_LOCK; i++)
            {
                lockChk <<= 1;
                value = ((mLocks[i] == PermalockState.PermalLock) ? 1 : 0);
                lockChk |= value;
            }
            return lockChk;
        }

        public override string ToString()
        {
            // Prints the five states by enum name in index order.
            return string.Format("{0}, {1}, {2}, {3}, {4}",
                mLocks[0], mLocks[1], mLocks[2], mLocks[3], mLocks[4]);
        }
    }
}
