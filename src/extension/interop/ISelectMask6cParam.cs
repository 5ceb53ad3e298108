/*
 * Describes one selection mask entry to COM clients through IDispatch. It has paired getters and
 * setters for action, bank, target, offset, length and pattern, plus a used flag and a clear
 * method. Each setter's dispatch ID is one above its getter's, for example getAction 0x20050006
 * and setAction 0x20050007.
 */
namespace com.draderio.lib.@extension.interop
{
    using com.draderio.lib.@extension.interop.types;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Changing this GUID or any DispId below changes the identity and member numbers that COM
    /// clients bind to.
    /// </summary>
    [Guid("3C4F9480-2210-460C-8B90-1A1E3C949603"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISelectMask6cParam
    {
        [DispId(0x20050001)]
        void clear();
        [DispId(0x20050006)]
        Mask6cAction getAction();
        [DispId(0x20050008)]
        BankType getBank();
        [DispId(0x2005000E)]
        int getLength();
        [DispId(0x2005000A)]
        int getOffset();
        [DispId(0x2005000C)]
        string getPattern();
        [DispId(0x20050004)]
        Mask6cTarget getTarget();
        [DispId(0x20050002)]
        bool isUsed();
        [DispId(0x20050007)]
        void setAction(Mask6cAction action);
        [DispId(0x20050009)]
        void setBank(BankType bank);
        [DispId(0x2005000F)]
        void setLength(int length);
        [DispId(0x2005000B)]
        void setOffset(int offset);
        [DispId(0x2005000D)]
        void setPattern(string pattern);
        [DispId(0x20050005)]
        void setTarget(Mask6cTarget target);
        [DispId(0x20050003)]
        void setUsed(bool used);
    }
}
