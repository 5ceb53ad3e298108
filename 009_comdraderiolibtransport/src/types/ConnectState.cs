/*
 * Lifecycle states a transport moves through; connect goes from Connecting to either Connected or
 * Disconnected.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.transport.types
{
    public enum ConnectState
    {
        [ExtraDescription("Disconnected")] Disconnected = 0,
        [ExtraDescription("Listen")] Listen,
        [ExtraDescription("Connecting")] Connecting,
        [ExtraDescription("Connected")] Connected,
    }
}
