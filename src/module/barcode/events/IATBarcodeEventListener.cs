/*
 * Callback contract that receives each decoded read: its reader, symbology type, code id, data and
 * parameters.
 */
using com.draderio.lib.module.barcode;
using com.draderio.lib.module.barcode.types;

namespace com.draderio.lib.module.barcode.events
{
    public interface IATBarcodeEventListener
    {
        void onBarcodeReadData(ATBarcode barcode, BarcodeType type, string codeId, string data, object parameters);
    };
}
