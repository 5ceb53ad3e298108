/*
 * Declares the dispatch interface for permanent lock settings, covering the same five areas as
 * ILock6cParam but typed with PermalockState instead of LockState.
 */
using System.Runtime.InteropServices;


namespace com.draderio.lib.extension.interop
{
    [Guid("41A8BC08-E4E4-4C4E-9F7F-0252392D246B")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPermaLock6cParam
    {
        /// <summary>
        /// Ids and member names mirror ILock6cParam, so a caller switching between the two
        /// interfaces changes only the state type it passes.
        /// </summary>
        [DispId(0x20030001)]
        types.PermalockState getKillPassword();

        [DispId(0x20030002)]
        void setKillPassword(types.PermalockState state);

        [DispId(0x20030003)]
        types.PermalockState getAccessPassword();

        [DispId(0x20030004)]
        void setAccessPassword(types.PermalockState state);

        [DispId(0x20030005)]
        types.PermalockState getEPC();

        [DispId(0x20030006)]
        void setEPC(types.PermalockState state);

        [DispId(0x20030007)]
        types.PermalockState getTID();

        [DispId(0x20030008)]
        void setTID(types.PermalockState state);

        [DispId(0x20030009)]
        types.PermalockState getUser();

        [DispId(0x2003000A)]
        void setUser(types.PermalockState state);
    }
}
