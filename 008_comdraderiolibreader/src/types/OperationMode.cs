/*
 * Names the operation modes Normal, Barcode, TID and KeyEvent with ExtraDescription texts; the
 * numbering skips 3, so KeyEvent is 4.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.reader.types
{
    /// <summary>
    /// OperationMode class
    /// </summary>
    public enum OperationMode : int
    {
        [ExtraDescription("Normal")]            Normal = 0,
        [ExtraDescription("Barcode")]           Barcode = 1,
        [ExtraDescription("TID")]               TID = 2,
        [ExtraDescription("Key Event")]         KeyEvent = 4,
    }
}
