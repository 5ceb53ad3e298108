/*
 * Declares the dispatch interface for a notification setting that can be read or written as one
 * integer value or as boolean flags by index.
 */
using System.Runtime.InteropServices;

namespace com.draderio.lib.extension.interop
{
    [Guid("E1A3361E-75CF-4C34-8EF7-FC8BA4639CCF")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INotifyMethod
    {
        [DispId(0x20010001)]
        int getValue();

        [DispId(0x20010002)]
        void setValue(int value);

        [DispId(0x20010003)]
        bool getMethod(int index);

        [DispId(0x20010004)]
        void setMethods(int index, bool enable);
    }
}
