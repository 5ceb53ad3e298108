/*
 * Callback signature receiving a reader operation mode as an OperationMode enum value.
 */
using com.draderio.lib.reader.types;

namespace com.draderio.lib.extension
{
    public delegate void SystemOperationModeHandler(OperationMode mode);
}
