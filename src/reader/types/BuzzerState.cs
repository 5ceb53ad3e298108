/*
 * Buzzer volume settings numbered from zero: Off is 0, Low is 1, High is 2.
 */
namespace com.draderio.lib.reader.types
{
    using com.draderio.lib.types;

    public enum BuzzerState
    {
        [ExtraDescription("Off")]
        Off = 0x00, 

        [ExtraDescription("Low")]
        Low,

        [ExtraDescription("High")]
        High
    }
}
