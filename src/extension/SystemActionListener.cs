/*
 * Callback signature reporting a result code together with the action state it concerns.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.extension
{
    public delegate void SystemActionHandler(ResultCode code, ActionState action);
}
