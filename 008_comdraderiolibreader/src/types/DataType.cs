/*
 * Enumerates Unknown (0), Tag (1) and Barcode (2), each tagged with a matching ExtraDescription
 * text.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.reader.types
{
    /// <summary>
    /// DataType class
    /// </summary>
    public enum DataType : int
    {
        [ExtraDescription("Unknown")]   Unknown = 0,
        [ExtraDescription("Tag")]       Tag = 1,
        [ExtraDescription("Barcode")]   Barcode = 2,
    }
}
