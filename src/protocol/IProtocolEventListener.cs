/*
 * Callback that receives an event's command and sub-code as ints, along with its payload bytes.
 */
namespace com.draderio.lib.protocol
{
    public interface IProtocolEventListener
    {
        void onEvent(int cmd, int sub, byte[] data);
    }
}
