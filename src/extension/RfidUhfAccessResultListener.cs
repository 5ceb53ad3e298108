/*
 * Callback for an access result: code, state, EPC, data, RSSI, phase and frequency, with the
 * strings marshalled as UTF-16.
 */
using System.Runtime.InteropServices;
using com.draderio.lib.types;

namespace com.draderio.lib.extension
{
    public delegate void RfidUhfAccessResultHandler(ResultCode code, ActionState state, [MarshalAs(UnmanagedType.LPWStr)] string epc, [MarshalAs(UnmanagedType.LPWStr)] string data, float rssi, float phase, float frequency);
}
