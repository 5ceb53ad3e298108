/*
 * Internal enum for a barcode module's serial protocol, with Unknown at 0.
 */
namespace com.draderio.lib.types
{
    internal enum ModuleBarcodeProtocolType
    {
        [ExtraDescription("Serial Programming Commands")]
        SPC = 2,
        [ExtraDescription("Simple Serial Interface")]
        SSI = 1,
        [ExtraDescription("Unknown")]
        Unknown = 0
    }
}
