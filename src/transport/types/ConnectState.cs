/*
 * Enums for a transport's connection state and kind of link, each value tagged with an
 * ExtraDescription text equal to its name.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.transport.types
{
    /// <summary>
    /// ATransportVcp goes from Connecting to Connected on a successful open, and to Disconnected
    /// after a failed open or a disconnect.
    /// </summary>
    public enum ConnectState
    {
        [ExtraDescription("Disconnected")] Disconnected,
        [ExtraDescription("Listen")] Listen,
        [ExtraDescription("Connecting")] Connecting,
        [ExtraDescription("Connected")] Connected
    }

    public enum ConnectType
    {
        [ExtraDescription("Unknown")] Unknown,
        [ExtraDescription("Bluetooth")] Bluetooth,
        [ExtraDescription("BluetoothLe")] BluetoothLe,
        [ExtraDescription("Wifi")] Wifi,
        [ExtraDescription("USB")] USB,
        [ExtraDescription("UART")] UART
    }
}
