/*
 * Declares the dispatch interface for a 6C select mask pattern, held as a string with a separate
 * integer length that has its own getter and setter.
 */
using System.Runtime.InteropServices;

namespace com.draderio.lib.extension.interop
{
    [Guid("C2F0E5B1-37B1-4B60-A8DB-DBB8728CA7AB")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMask6cPattern
    {
        [DispId(0x20040001)]
        string getPattern();

        [DispId(0x20040002)]
        void setPattern(string pattern);

        [DispId(0x20040003)]
        int getLength();

        [DispId(0x20040004)]
        void setLength(int length);
    }
}
