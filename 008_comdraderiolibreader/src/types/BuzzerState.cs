/*
 * Lists buzzer settings Off, Low and High as 0 to 2, each with an ExtraDescription label.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.reader.types
{
    /// <summary>
    /// BuzzerState class
    /// </summary>
    public enum BuzzerState : int
    {
        [ExtraDescription("Off")]       Off = 0,
        [ExtraDescription("Low")]       Low = 1,
        [ExtraDescription("High")]      High = 2,
    }
}
