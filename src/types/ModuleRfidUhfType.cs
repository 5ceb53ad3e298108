/*
 * UHF RFID module codes: None is 0, values 1 to 7 are listed out of order, and RM871 stands apart
 * at 0x10, so the value, not its place in the list, identifies a module.
 */
namespace com.draderio.lib.types
{
    public enum ModuleRfidUhfType
    {
        [ExtraDescription("AT6EM")]
        AT6EM = 3,
        [ExtraDescription("AT9200P")]
        AT9200P = 4,
        [ExtraDescription("ATR500S")]
        ATR500S = 5,
        [ExtraDescription("ATR2000S")]
        ATR2000S = 6,
        [ExtraDescription("I2000MI")]
        I2000MI = 2,
        [ExtraDescription("I900MA")]
        I900MA = 1,
        [ExtraDescription("None")]
        None = 0,
        [ExtraDescription("RM871")]
        RM871 = 0x10,
        [ExtraDescription("RED4S")]
        RED4S = 7
    }
}
