/*
 * Exposes the module permalock parameter to COM clients by converting each memory area's state
 * between the interop PermalockState and the module PermalockState. Getters read the base value
 * and cast it outward, and setters cast the argument back and store it in the base, so the wrapper
 * keeps no state of its own.
 */
using System.Runtime.InteropServices;

using com.draderio.lib.extension.interop.types;

namespace com.draderio.lib.extension.interop
{
    /// <summary>
    /// COM-creatable permalock parameter with the same five areas as Lock6cParam, using
    /// PermalockState and passed to Permalock6C.
    /// </summary>
    [Guid("6F0C96BE-B8F2-413E-81B0-DB8212AF97C3")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class PermaLock6cParam : module.rfid.uhf.parameters.PermaLock6cParam, IPermaLock6cParam
    {
        #region IPermaLock6cParam Members

        public PermalockState getKillPassword()
        {
            // The cast converts by underlying number, not by name, so both enums must give equal
            // numbers to equal meanings; a number with no named member passes through without
            // error.
            return (PermalockState)base.getKillPassword();
        }

        public void setKillPassword(PermalockState state)
        {
            // The value reaches the base unchecked, so reading it back returns the same number.
            base.setKillPassword((module.rfid.uhf.parameters.PermalockState)state);
        }

        public PermalockState getAccessPassword()
        {
            return (PermalockState)base.getAccessPassword();
        }

        public void setAccessPassword(PermalockState state)
        {
            base.setAccessPassword((module.rfid.uhf.parameters.PermalockState)state);
        }

        /// <summary>
        /// The EPC and TID names here map to the base getEpc and getTid, matching the lock wrapper.
        /// </summary>
        public PermalockState getEPC()
        {
            return (PermalockState)base.getEpc();
        }

        public void setEPC(PermalockState state)
        {
            base.setEpc((module.rfid.uhf.parameters.PermalockState)state);
        }

        public PermalockState getTID()
        {
            return (PermalockState)base.getTid();
        }

        public void setTID(PermalockState state)
        {
            base.setTid((module.rfid.uhf.parameters.PermalockState)state);
        }

        public PermalockState getUser()
        {
            return (PermalockState)base.getUser();
        }

        public void setUser(PermalockState state)
        {
            // Like the other setters, this stores the value only in the base object.
            base.setUser((module.rfid.uhf.parameters.PermalockState)state);
        }

        #endregion
    }
}
