/*
 * Configures the SSI-based SE965 1D scanner variant in the same way: the constructor creates its
 * barcode module and sets the inherited symbology list and default enable flags.
 */
using com.draderio.lib.device;
using com.draderio.lib.module.barcode.events;
using com.draderio.lib.module.barcode.module;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.types;

namespace com.draderio.lib.module.barcode.ssi
{
    /// <summary>
    /// SSI 기반 SE965 바코드 모듈
    /// </summary>
    public sealed class ATBarcodeSsiSE965 : ATBarcodeSsi
    {
        public ATBarcodeSsiSE965(IReader reader) : base(reader)
        {
            TAG = typeof(ATBarcodeSsiSE965).Name;

            mModule = new ATModuleBarcode(ModuleBarcodeType.AT1DSE965, reader.getProtocol(), this);

            // Lists 25 symbologies in an order different from the SE4710 list (M2of5 follows
            // D2of5, and ChinaPost sits near the end), so these tables cannot be copied between
            // classes.
            mBarcodeNames = new BarcodeType[] {
                BarcodeType.UPCA, BarcodeType.UPCE, BarcodeType.UPCE1, BarcodeType.EAN8,
                BarcodeType.EAN13, BarcodeType.Bookland, BarcodeType.CouponCode, BarcodeType.Code128,
                BarcodeType.GS1_128, BarcodeType.ISBT_128, BarcodeType.Code39, BarcodeType.Trioptic,
                BarcodeType.Code32, BarcodeType.Code93, BarcodeType.Code11, BarcodeType.I2of5,
                BarcodeType.D2of5, BarcodeType.M2of5, BarcodeType.Codabar, BarcodeType.MSI,
                BarcodeType.GS1_14, BarcodeType.GS1_Limited, BarcodeType.GS1_Expanded, BarcodeType.ChinaPost,
                BarcodeType.KoreaPost
            };

            // Matches the list above by position, with 25 entries: index 7 Code128 is true and
            // index 23 ChinaPost is false.
            mDefaultState = new bool[] {
                true, true, false, true,
                true, false, false, true,
                true, true, true, false,
                false, false, false, true,
                false, false, false, false,
                true, true, true, false,
                false
            };
        }
    }
}
