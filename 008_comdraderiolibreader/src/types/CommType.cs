using com.draderio.lib.types;

namespace com.draderio.lib.reader.types
{
    /// <summary>
    /// CommType class
    /// </summary>
    public enum CommType : int
    {
        /// <summary>
        /// ASCII Mode
        /// </summary>
        [ExtraDescription("ASCII Mode")]        ASCII = 0,
        /// <summary>
        /// HEX Mode
        /// </summary>
        [ExtraDescription("Hex Mode")]          HEX = 1,
    }
}
