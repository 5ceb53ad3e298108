/*
 * Reader contract exposing a last-error code, the current action state, the device type and the
 * protocol used for commands.
 */
using com.draderio.lib.protocol;
using com.draderio.lib.types;

namespace com.draderio.lib.device
{
    public interface IReader
    {
        ResultCode getLastError();
        ActionState getAction();
        DeviceType getDeviceType();
        void setLastError(ResultCode code);
        void resetError();
        void checkError();
        IProtocol getProtocol();
        void setAction(ActionState state);
    }
}
