/*
 * Adapts the module's Lock6cParam for COM by implementing ILock6cParam with public methods that
 * convert between the interop LockState enum and the module's LockState enum on every get and set.
 */
using System.Runtime.InteropServices;

using com.draderio.lib.extension.interop.types;

namespace com.draderio.lib.extension.interop
{
    [Guid("6191F262-2AE7-47C6-8C6E-1F4F072F0161")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Lock6cParam : module.rfid.uhf.parameters.Lock6cParam, ILock6cParam
    {
        #region ILock6cParam Members

        /// <summary>
        /// The cast converts by underlying numeric value, so the two LockState enums must keep
        /// matching values, and with no range check an undefined value passes straight through.
        /// This getter also hides the base method of the same name for any caller holding this
        /// class.
        /// </summary>
        public LockState getKillPassword()
        {
            return (LockState)base.getKillPassword();
        }

        public void setKillPassword(LockState state)
        {
            base.setKillPassword((module.rfid.uhf.parameters.LockState)state);
        }

        public LockState getAccessPassword()
        {
            return (LockState)base.getAccessPassword();
        }

        public void setAccessPassword(LockState state)
        {
            base.setAccessPassword((module.rfid.uhf.parameters.LockState)state);
        }

        public LockState getEPC()
        {
            return (LockState)base.getEpc();
        }

        public void setEPC(LockState state)
        {
            base.setEpc((module.rfid.uhf.parameters.LockState)state);
        }

        public LockState getTID()
        {
            return (LockState)base.getTid();
        }

        public void setTID(LockState state)
        {
            base.setTid((module.rfid.uhf.parameters.LockState)state);
        }

        public LockState getUser()
        {
            return (LockState)base.getUser();
        }

        public void setUser(LockState state)
        {
            base.setUser((module.rfid.uhf.parameters.LockState)state);
        }

        #endregion
    }
}
