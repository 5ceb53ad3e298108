/*
 * Configures the SSI-based SE4710 2D scanner variant. The constructor first builds its barcode
 * module object for the reader's protocol. It then fills the inherited tables of supported
 * symbologies and their default enable flags. All work happens in this constructor, after the base
 * constructor has already run, so the base constructor sees none of these values.
 */
using com.draderio.lib.device;
using com.draderio.lib.module.barcode.events;
using com.draderio.lib.module.barcode.module;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.types;


namespace com.draderio.lib.module.barcode.ssi
{
    /// <summary>
    /// SSI 기반 SE4710 바코드 모듈
    /// </summary>
    public sealed class ATBarcodeSsiSE4710 : ATBarcodeSsi
    {
        public ATBarcodeSsiSE4710(IReader reader) : base(reader)
        {
            TAG = typeof(ATBarcodeSsiSE4710).Name;

            // Passes this instance to the module, along with the reader's protocol and the 2D
            // SE4710 module type.
            mModule = new ATModuleBarcode(ModuleBarcodeType.AT2DSE4710, reader.getProtocol(), this);
            
            // Lists 45 symbologies covering 1D, postal and 2D codes; the order matters because the
            // default flags below are matched to this list by position.
            mBarcodeNames = new BarcodeType[] {
                BarcodeType.UPCA, BarcodeType.UPCE, BarcodeType.UPCE1, BarcodeType.EAN8, 
                BarcodeType.EAN13, BarcodeType.Bookland, BarcodeType.CouponCode, BarcodeType.ISSN,
                BarcodeType.Code128, BarcodeType.GS1_128, BarcodeType.ISBT_128, BarcodeType.Code39,
                BarcodeType.Trioptic, BarcodeType.Code32, BarcodeType.Code93, BarcodeType.Code11,
                BarcodeType.I2of5, BarcodeType.D2of5, BarcodeType.Codabar, BarcodeType.MSI,
                BarcodeType.ChinaPost, BarcodeType.M2of5, BarcodeType.KoreaPost, BarcodeType.GS1_14,
                BarcodeType.GS1_Limited, BarcodeType.GS1_Expanded, BarcodeType.Composite_CCC, BarcodeType.Composite_CCAB,
                BarcodeType.TLC39, BarcodeType.Postnet_US, BarcodeType.Planet_US, BarcodeType.Postal_UK,
                BarcodeType.Postal_Japan, BarcodeType.Postal_Australia, BarcodeType.KixPost, BarcodeType.USPS_One_IntelMail,
                BarcodeType.UPUFICSPostal, BarcodeType.PDF417, BarcodeType.MicroPDF, BarcodeType.DataMatrix,
                BarcodeType.Maxicode, BarcodeType.QRCode, BarcodeType.MicroQRCode, BarcodeType.AztecCode,
                BarcodeType.HanXin
            };

            // Holds one flag per entry above, also 45 in all: index 0 UPCA is true, index 2 UPCE1
            // is false, index 41 QRCode is true and the last, HanXin, is false.
            mDefaultState = new bool[] {
                true, true, false, true,
                true, true, false, false,
                true, true, true, true,
                false, false, false, false,
                false, false, false, false,
                false, false, false, true,
                false, true, false, false,
                false, false, false, false,
                false, false, false, false,
                false, true, false, true,   
                false, true, true, true,
                false
           };
        }
    }
}
