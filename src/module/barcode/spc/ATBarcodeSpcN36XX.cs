/*
 * Sets up a barcode scanner class for one engine type. Its constructor ties a barcode module for
 * that engine to the reader's protocol and this object. It also fills two arrays of equal length,
 * 37 entries each, that line up by position: barcode types and their default on/off states.
 */
using com.draderio.lib.module.barcode.module;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.device;
using com.draderio.lib.types;

namespace com.draderio.lib.module.barcode.spc
{
    public sealed class ATBarcodeSpcN36XX : ATBarcodeSpc
    {
        public ATBarcodeSpcN36XX(IReader reader) : base(reader)
        {
            TAG = typeof(ATBarcodeSpcN36XX).Name;
            // Passing this hands the new module a reference back to this object while the
            // constructor is still running.
            mModule = new ATModuleBarcode(ModuleBarcodeType.AT2DN368X, reader.getProtocol(), this);
            mBarcodeNames = new BarcodeType[] {
                BarcodeType.Codabar,
                BarcodeType.Code39,
                BarcodeType.Code32,
                BarcodeType.I2of5,
                BarcodeType.N2of5,
                BarcodeType.Code93,
                BarcodeType.R2of5,
                BarcodeType.IATA,
                BarcodeType.M2of5,
                BarcodeType.Code11,
                BarcodeType.Code128,
                BarcodeType.ISBT_128,
                BarcodeType.GS1_128,
                BarcodeType.UPCA,
                BarcodeType.UPCE,
                BarcodeType.UPCE1,
                BarcodeType.EAN13,
                BarcodeType.EAN8,
                BarcodeType.Bookland,
                BarcodeType.MSI,
                BarcodeType.GS1_14,
                BarcodeType.GS1_Limited,
                BarcodeType.GS1_Expanded,
                BarcodeType.Trioptic,
                BarcodeType.CodablockA,
                BarcodeType.CodablockF,
                BarcodeType.PDF417,
                BarcodeType.GS1_Composite,
                BarcodeType.MicroPDF,
                BarcodeType.TLC39,
                BarcodeType.QRCode,
                BarcodeType.DataMatrix,
                BarcodeType.Maxicode,
                BarcodeType.AztecCode,
                BarcodeType.HanXin,
                BarcodeType.ChinaPost,
                BarcodeType.KoreaPost
            };
            // Entry i is the default for mBarcodeNames[i], so both arrays must change together.
            // For example, index 0 (Codabar) is true, index 2 (Code32) is false, and index 26
            // (PDF417) is true.
            mDefaultState = new bool[] {
                true, true, false, true, true, true, false, false, false, false,
                true, false, true, true, true, false, true, true, false, false,
                true, true, true, false, false, false, true, true, false, false,
                true, true, true, true, false, false, false
            };
        }
    }
}
