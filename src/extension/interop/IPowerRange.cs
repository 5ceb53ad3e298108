/*
 * Exposes a minimum and a maximum integer bound to COM clients through IDispatch, with fixed
 * dispatch IDs that let callers bind to each member by number.
 */
namespace com.draderio.lib.@extension.interop
{
    using com.draderio.lib.@extension.interop.types;
    using System;
    using System.Runtime.InteropServices;

    [Guid("86BFED3D-8D05-4997-8FDB-A0887EE91FF8"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IPowerRange
    {
        [DispId(0x20020002)]
        int getMax();

        [DispId(0x20020001)]
        int getMin();
    }
}
