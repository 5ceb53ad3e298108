/*
 * Sends a command byte, sub-code and data; post returns a ResultCode, and send returns a Response
 * within a timeout.
 */
namespace com.draderio.lib.protocol
{
    using com.draderio.lib.types;

    public interface IProtocol
    {
        ResultCode post(byte cmd, byte sub, byte[] data);
        Response send(byte cmd, byte sub, byte[] data, int timeout);
    }
}
