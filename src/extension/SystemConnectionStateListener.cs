/*
 * Callback signature receiving a connection state as the transport's ConnectState enum value.
 */
using com.draderio.lib.transport.types;

namespace com.draderio.lib.extension
{
    public delegate void SystemConnectionStateHandler(ConnectState state);
}
