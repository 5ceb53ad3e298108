/*
 * Callback receiving an event's command, subcommand and payload bytes.
 */
namespace com.draderio.lib.protocol
{
    public interface IProtocolEventListener
    {
        void onEvent(int cmd, int sub, byte[] data);
    }
}
