/*
 * Configures the shared command-format scanner for the N668X engine. The constructor picks the
 * module type, the symbology list and its default flags, and the inherited members do all command
 * building, reply parsing and scan handling. Having no access modifier, the class is internal and
 * can only be created inside its own assembly.
 */
using com.draderio.lib.module.barcode.module;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.device;
using com.draderio.lib.types;

namespace com.draderio.lib.module.barcode.spc
{
    /// <summary>
    /// Same symbology list and defaults as the N36XX variant, but it drives the N6680 module.
    /// </summary>
    sealed class ATBarcodeSpcN668X : ATBarcodeSpc
    {
        /// <summary>
        /// The base constructor runs first and sets a TAG that the next line replaces.
        /// </summary>
        public ATBarcodeSpcN668X(IReader reader) : base(reader)
        {
            TAG = typeof(ATBarcodeSpcN668X).Name;
            // Passing this hands the module the listener interface the base class implements, so
            // scans reach the inherited onReadBarcode.
            mModule = new ATModuleBarcode(ModuleBarcodeType.AT2DN668X, reader.getProtocol(), this);
            // Index-aligned with mDefaultState below; adding or reordering an entry requires the
            // same change there.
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
            // One flag per entry of mBarcodeNames, in the same order; the length must stay at 37.
            mDefaultState = new bool[] {
                true, true, false, true, true, true, false, false, false, false,
                true, false, true, true, true, false, true, true, false, false,
                true, true, true, false, false, false, true, true, false, false,
                true, true, true, true, false, false, false
            };
        }
    }
}
