/*
 * Contract for a reader: its device type, its protocol, the current ActionState, and the last
 * ResultCode with calls to reset or check it.
 */
namespace com.draderio.lib.device
{
    using com.draderio.lib.protocol;
    using com.draderio.lib.types;

    public interface IReader
    {
        void checkError();
        ActionState getAction();
        DeviceType getDeviceType();
        IProtocol getProtocol();
        ResultCode getLastError();
        void resetError();
        void setAction(ActionState state);
        void setLastError(ResultCode code);
    }
}
