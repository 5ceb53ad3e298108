/*
 * Declares the dispatch interface for 6C tag lock settings, with one LockState getter and setter
 * for each area: kill password, access password, EPC, TID and user.
 */
using System.Runtime.InteropServices;


namespace com.draderio.lib.extension.interop
{
    [Guid("FD068967-B2EB-4B9F-98BC-6818FCB8634C")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ILock6cParam
    {
        /// <summary>
        /// These ids repeat those of IPermaLock6cParam, but dispatch ids are resolved per
        /// interface, so the two do not clash.
        /// </summary>
        [DispId(0x20030001)]
        types.LockState getKillPassword();

        [DispId(0x20030002)]
        void setKillPassword(types.LockState state);

        [DispId(0x20030003)]
        types.LockState getAccessPassword();

        [DispId(0x20030004)]
        void setAccessPassword(types.LockState state);

        [DispId(0x20030005)]
        types.LockState getEPC();

        [DispId(0x20030006)]
        void setEPC(types.LockState state);

        [DispId(0x20030007)]
        types.LockState getTID();

        [DispId(0x20030008)]
        void setTID(types.LockState state);

        [DispId(0x20030009)]
        types.LockState getUser();

        [DispId(0x2003000A)]
        void setUser(types.LockState state);
    }
}
