/*
 * Kinds of link a transport uses, each with a display description; ATransportVcp reports UART.
 */
using com.draderio.lib.types;

namespace com.draderio.lib.transport.types
{
    public enum ConnectType
    {
        [ExtraDescription("Unknown")] Unknown = 0,
        [ExtraDescription("Bluetooth")] Bluetooth,
        [ExtraDescription("BluetoothLe")] BluetoothLe,
        [ExtraDescription("Wifi")] Wifi,
        [ExtraDescription("USB")] USB,
        [ExtraDescription("UART")] UART,
    }
}
