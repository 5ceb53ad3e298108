/*
 * Data format choice: ASCII has value 0 and HEX has value 1.
 */
namespace com.draderio.lib.reader.types
{
    using com.draderio.lib.types;

    public enum CommType
    {
        [ExtraDescription("ASCII Mode")]
        ASCII,

        [ExtraDescription("Hex Mode")]
        HEX
    }
}
