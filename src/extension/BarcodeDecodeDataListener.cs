/*
 * Callback for a decoded barcode: type, code id and data, with the strings marshalled as UTF-16
 * pointers.
 */
using System.Runtime.InteropServices;
using com.draderio.lib.module.barcode.types;

namespace com.draderio.lib.extension
{
    public delegate void BarcodeDecodeDataHandler(BarcodeType type, [MarshalAs(UnmanagedType.LPWStr)] string codeId, [MarshalAs(UnmanagedType.LPWStr)] string data);
}
