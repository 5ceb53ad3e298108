/*
 * Callback per tag read: the EPC as a UTF-16 pointer, plus RSSI, phase and frequency.
 */
using System.Runtime.InteropServices;

namespace com.draderio.lib.extension
{
    public delegate void RfidUhfInventoryHandler([MarshalAs(UnmanagedType.LPWStr)] string epc, float rssi, float phase, float frequency);
}
