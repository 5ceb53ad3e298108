/*
 * Command transport: post yields a result code; send returns a Response within a timeout.
 */
using com.draderio.lib.types;
using com.draderio.lib.device;

namespace com.draderio.lib.protocol
{
    public interface IProtocol
    {
        ResultCode post(byte cmd, byte sub, byte[] data);
        Response send(byte cmd, byte sub, byte[] data, int timeout);
    }
}
