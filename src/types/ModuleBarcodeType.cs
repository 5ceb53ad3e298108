/*
 * Codes for barcode module models: None is 0 and the others run from 1 to 7, with AT2DSE4710 at 4,
 * so declaration order is not code order.
 */
namespace com.draderio.lib.types
{
    public enum ModuleBarcodeType
    {
        [ExtraDescription("AT1D SE955")]
        AT1DSE955 = 1,
        [ExtraDescription("AT1D SE965")]
        AT1DSE965 = 2,
        [ExtraDescription("AT2D IT5X80")]
        AT2DIT5X80 = 3,
        [ExtraDescription("AT2D N368X")]
        AT2DN368X = 5,
        [ExtraDescription("AT2D N668X")]
        AT2DN668X = 6,
        [ExtraDescription("AT2D SE4710")]
        AT2DSE4710 = 4,
        [ExtraDescription("None")]
        None = 0,
        [ExtraDescription("S1000")]
        S1000 = 7
    }
}
