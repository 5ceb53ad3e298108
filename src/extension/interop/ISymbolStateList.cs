/*
 * Presents an indexed list of barcode symbology entries to COM clients through IDispatch. Each
 * entry pairs a BarcodeType with a used flag.
 */
namespace com.draderio.lib.@extension.interop
{
    using com.draderio.lib.@extension.interop.types;
    using System;
    using System.Runtime.InteropServices;

    [Guid("19935A61-FD92-4966-AD29-3AAD4887F319"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISymbolStateList
    {
        [DispId(0x20070006)]
        void add(BarcodeType type, bool used);
        /// <summary>
        /// The parameter is typed as the concrete SymbolStateList class rather than this interface,
        /// so a caller must pass an instance of that class.
        /// </summary>
        [DispId(0x20070007)]
        bool addAll(SymbolStateList list);
        [DispId(0x20070005)]
        void clear();
        [DispId(0x20070001)]
        int getCount();
        [DispId(0x20070002)]
        BarcodeType getType(int position);
        [DispId(0x20070003)]
        bool getUsed(int index);
        [DispId(0x20070004)]
        void setUsed(int index, bool used);
    }
}
