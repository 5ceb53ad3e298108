/*
 * Declares the dispatch interface for notifications the library reports to COM clients, grouped
 * into system events, UHF RFID events and barcode events.
 */
using System.Runtime.InteropServices;

namespace com.draderio.lib.extension.interop
{
    [Guid("887AE9E2-658F-4D98-A802-82595F769B70")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISelnoFenEvent
    {
        #region System Event

        /// <summary>
        /// Event ids use a range above every id in ISelnoFenMethod, so no event id equals a method
        /// id.
        /// </summary>
        [DispId(0x10000001)]
        void OnSystemKeyEvent(byte keyCode, byte keyState);

        [DispId(0x10000002)]
        void OnSystemAction(types.ResultCode resultCode, types.ActionState actionState);

        [DispId(0x10000003)]
        void OnSystemBatteryState(int batteryState);

        [DispId(0x10000004)]
        void OnSystemTriggerMode(types.TriggerMode triggerMode);

        [DispId(0x10000005)]
        void OnSystemConnectionState(types.ConnectionState connectState);

        #endregion System Event

        #region RFID UHF Event

        /// <summary>
        /// Carries the result code and action state together with the tag's EPC, a data string, and
        /// RSSI, phase and frequency as floats.
        /// </summary>
        [DispId(0x10000006)]
        void OnRfidUhfAccessResult(types.ResultCode resultCode, types.ActionState actionState, string epc, string data, float rssi, float phase, float frequency);

        /// <summary>
        /// Inventory reports leave out the result code and data, and carry only the EPC and the
        /// signal readings.
        /// </summary>
        [DispId(0x10000007)]
        void OnRfidUhfInventory(string epc, float rssi, float phase, float frequency);

        [DispId(0x10000008)]
        void OnRfidUhfPowerGainChange(int power);

        #endregion RFID UHF Event

        #region Barcode Event

        [DispId(0x10000009)]
        void OnBarcodeDecodeData(types.BarcodeType barcodeType, string barcodeId, string barcodeData);

        #endregion Barcode Event
    }
}
