/*
 * HF RFID module codes: None is 0 and ATSRNFC is 7.
 */
namespace com.draderio.lib.types
{
    public enum ModuleRfidHfType
    {
        [ExtraDescription("AT SR NFC")]
        ATSRNFC = 7,
        [ExtraDescription("None")]
        None = 0
    }
}
