/*
 * Holds one LockState for each of five tag areas, in the fixed order kill password, access
 * password, EPC, TID, user, and packs them into integers for ATRfidUhf.lock6c. getAction and
 * getMask give two bits per area and getLock and getUnlock one bit per area, in each case with the
 * kill password in the highest position. The default constructor leaves every area NoChanged, the
 * enum's zero value.
 */
namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class Lock6cParam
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

        private LockState[] mLocks;

        public Lock6cParam()
        {
            mLocks = new LockState[MAX_LOCK];
        }

        public Lock6cParam(LockState killPassword, LockState accessPassword,
            LockState epc, LockState tid, LockState user)
        {
            mLocks = new LockState[]{
                killPassword,
                accessPassword,
                epc,
                tid,
                user,
            };
        }

        public LockState getKillPassword()
        {
            return mLocks[KILL_PASSWORD];
        }

        public void setKillPassword(LockState value)
        {
            mLocks[KILL_PASSWORD] = value;
        }

        public LockState getAccessPassword()
        {
            return mLocks[ACCESS_PASSWORD];
        }

        public void setAccessPassword(LockState value)
        {
            mLocks[ACCESS_PASSWORD] = value;
        }

        public LockState getEpc()
        {
            return mLocks[EPC];
        }

        public void setEpc(LockState value)
        {
            mLocks[EPC] = value;
        }

        public LockState getTid()
        {
            return mLocks[TID];
        }

        public void setTid(LockState value)
        {
            mLocks[TID] = value;
        }

        public LockState getUser()
        {
            return mLocks[USER];
        }

        public void setUser(LockState value)
        {
            mLocks[USER] = value;
        }

        /// <summary>
        /// Each pass shifts left two bits and ORs in the next area's action code, so five areas
        /// fill 10 bits. Example: Lock on EPC only gives codes 0, 0, 3, 0, 0, which build 0, 0, 3,
        /// 12, then 48. getMask builds 48 the same way, while Unlock on EPC alone would give action
        /// 32 with mask 48.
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
        /// Sets one bit per area that is Lock, kill password highest; Lock on EPC only gives
        /// 0b00100, which is 4.
        /// </summary>
        public int getLock()
        {
            int lockChk = 0;
            int value = 0;
            for (int i = 0; i < MAX_LOCK; i++)
            {
                lockChk <<= 1;
                value = ((mLocks[i] == LockState.Lock) ? 1 : 0);
                lockChk |= value;
            }
            return lockChk;
        }

        /// <summary>
        /// Same packing as getLock but for Unlock; Unlock on the user area only gives 0b00001,
        /// which is 1.
        /// </summary>
        public int getUnlock()
        {
            int unlock = 0;
            int value = 0;
            for (int i = 0; i < MAX_LOCK; i++)
            {
                unlock <<= 1;
                value = ((mLocks[i] == LockState.Unlock) ? 1 : 0);
                unlock |= value;
            }
            return unlock;
        }

        public override string ToString()
        {
            // Prints the five states by enum name in index order.
            return string.Format("{0}, {1}, {2}, {3}, {4}",
                mLocks[0], mLocks[1], mLocks[2], mLocks[3], mLocks[4]);
        }
    }
}
