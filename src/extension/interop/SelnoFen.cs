/*
 * Exposes one reader library object to COM clients. Each public method converts interop arguments
 * to library types, calls the library object and converts the result back, mostly by numeric enum
 * casts. The constructor wires library callbacks to private forwarders, which raise the public
 * events that COM sinks receive. Errors follow two policies. Connection, query, getter and early
 * setter methods log through Trace and throw. Most RFID setters, the tag operations and some
 * barcode calls return a ResultCode instead, while three barcode methods and Dispose catch
 * nothing. The library object lives from the constructor to Dispose, and later calls fail.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.diagnostics;
using com.draderio.lib.module.barcode.types;

namespace com.draderio.lib.extension.interop
{
    /// <summary>
    /// COM class that wraps one ReaderEx. Clients see only ISelnoFenMethod, because
    /// ClassInterfaceType.None generates no class interface. Events reach COM sinks through
    /// ISelnoFenEvent, which is matched to the public events below by name.
    /// </summary>
    [Guid("54FBABF4-5E5E-4C7C-9574-A1DA15996CE4"), ComVisible(true)]
    [ComSourceInterfaces(typeof(ISelnoFenEvent))]
    [ClassInterface(ClassInterfaceType.None)]
    public class SelnoFen : MarshalByRefObject, ISelnoFenMethod
    {
        /// <summary>
        /// Owned by this instance. It is created in the constructor and released and set to null in
        /// Dispose, so no method may be called after Dispose.
        /// </summary>
        private ReaderEx _readerEx;

        /// <summary>
        /// Every library callback is wired to a private forwarder here. Events therefore fire as
        /// soon as a client subscribes, even before Open.
        /// </summary>
        public SelnoFen()
        {
            // Created at once so the forwarders below can be attached immediately. No connection
            // is made here, and the reader stays unconnected until Open calls ConnectReader.
            _readerEx = new ReaderEx();

            // Each forwarder converts library types to interop types and raises the matching
            // public event. A handler left unassigned here never surfaces to COM clients.
            _readerEx.SystemActionHandler = SystemActionHandlerProc;
            // The battery state arrives as a plain int and is forwarded without conversion, so its
            // scale is whatever the library reports.
            _readerEx.SystemBatteryStateHandler = SystemBatteryStateHandlerProc;
            // Connection changes go through SystemConnectionStateHandlerProc, the only forwarder
            // that can pause before raising its event.
            _readerEx.SystemConnectionStateHandler = SystemConnectionStateHandlerProc;
            // Key codes and key states are raw bytes passed through unchanged. This wrapper gives
            // no meaning to particular values.
            _readerEx.SystemKeyEventHandler = SystemKeyEventHandlerProc;
            // The library reports an OperationMode, but it is exposed to clients as a trigger-mode
            // event.
            _readerEx.SystemOperationModeHandler = SystemTriggerModeHandlerProc;
            // Inventory reports reach clients through OnRfidUhfInventory. With no subscriber, each
            // report is dropped at the forwarder.
            _readerEx.RfidUhfInventoryHandler = RfidUhfInventoryHandlerProc;
            // Access results carry a code, an action state, the EPC, the data text and three
            // floats. Only the two enums are converted on the way to clients.
            _readerEx.RfidUhfAccessResultHandler = RfidUhfAccessResultHandlerProc;
            // Power gain changes arrive as an int and surface unchanged through
            // OnRfidUhfPowerGainChange.
            _readerEx.RfidUhfPowerGainChangeHandler = RfidUhfPowerGainChangeHandlerProc;
            // For decoded barcodes only the symbology type is converted. The code id and data
            // strings pass through as received.
            _readerEx.BarcodeDecodeDataHandler = BarcodeDecodeDataHandlerProc;
        }

        /// <summary>
        /// All forwarders check for null first, because a COM client may not have connected a sink
        /// for that event. Without the check, an unsubscribed event would throw inside the library
        /// callback.
        /// </summary>
        private void SystemKeyEventHandlerProc(byte keyCode, byte keyState)
        {
            // Forwarders run on whatever thread the library uses for its callbacks and catch
            // nothing. An exception thrown by a client handler therefore propagates back into the
            // library callback.
            if (OnSystemKeyEvent != null) OnSystemKeyEvent(keyCode, keyState);
        }

        /// <summary>
        /// The casts map library enums to interop enums by numeric value. Both enum sets must keep
        /// identical underlying values, or clients receive a different member.
        /// </summary>
        private void SystemActionHandlerProc(com.draderio.lib.types.ResultCode code, com.draderio.lib.types.ActionState action)
        {
            // For example, a library ActionState with underlying value 2 reaches clients as
            // whichever interop ActionState member has value 2, whatever its name.
            if (OnSystemAction != null) OnSystemAction((types.ResultCode)code, (types.ActionState)action);
        }

        /// <summary>
        /// The battery state is passed through as it is, with no scaling or range check.
        /// </summary>
        private void SystemBatteryStateHandlerProc(int state)
        {
            if (OnSystemBatteryState != null) OnSystemBatteryState(state);
        }

        /// <summary>
        /// Receives the library OperationMode that the constructor routes here. GetTriggerMode and
        /// SetTriggerMode convert between the same two enums, so polled and pushed values
        /// correspond.
        /// </summary>
        private void SystemTriggerModeHandlerProc(reader.types.OperationMode mode)
        {
            // Because the cast is numeric, an OperationMode value with no TriggerMode counterpart
            // still reaches clients as an unnamed TriggerMode number.
            if (OnSystemTriggerMode != null) OnSystemTriggerMode((types.TriggerMode)mode);
        }

        /// <summary>
        /// A Disconnected notification is delayed by 100 ms before it is forwarded. This gives the
        /// library time to finish its own teardown before a client reacts, for example by calling
        /// Open again.
        /// </summary>
        private void SystemConnectionStateHandlerProc(transport.types.ConnectState state)
        {
            // The delay runs on the thread that delivered the callback, so that thread is blocked
            // for the whole 100 ms.
            if (state == transport.types.ConnectState.Disconnected) System.Threading.Thread.Sleep(100);

            // The ConnectState is cast numerically to ConnectionState, so the two enums must stay
            // value-aligned.
            if (OnSystemConnectionState != null) OnSystemConnectionState((types.ConnectionState)state);
        }

        /// <summary>
        /// The forwarder does not inspect epc or data, so whatever strings the library supplies,
        /// null included, reach the sinks.
        /// </summary>
        private void RfidUhfAccessResultHandlerProc(com.draderio.lib.types.ResultCode code, com.draderio.lib.types.ActionState state, string epc, string data, float rssi, float phase, float frequency)
        {
            if (OnRfidUhfAccessResult != null) OnRfidUhfAccessResult((types.ResultCode)code, (types.ActionState)state, epc, data, rssi, phase, frequency);
        }

        /// <summary>
        /// Inventory EPCs arrive as text because Inventory6C requests the Ascii data format.
        /// </summary>
        private void RfidUhfInventoryHandlerProc(string epc, float rssi, float phase, float frequency)
        {
            // The rssi, phase and frequency floats are forwarded without unit conversion, so
            // clients see the library's own units.
            if (OnRfidUhfInventory != null) OnRfidUhfInventory(epc, rssi, phase, frequency);
        }

        /// <summary>
        /// No conversion is applied, which matches GetPower and SetPower, since those also pass the
        /// power int unchanged.
        /// </summary>
        private void RfidUhfPowerGainChangeHandlerProc(int power)
        {
            if (OnRfidUhfPowerGainChange != null) OnRfidUhfPowerGainChange(power);
        }

        /// <summary>
        /// BarcodeType here is the library enum imported from the barcode types namespace. It is
        /// cast to the interop BarcodeType by value before the event is raised.
        /// </summary>
        private void BarcodeDecodeDataHandlerProc(BarcodeType type, string codeId, string data)
        {
            if (OnBarcodeDecodeData != null) OnBarcodeDecodeData((types.BarcodeType)type, codeId, data);
        }

        /// <summary>
        /// These delegate signatures define what COM sinks receive. Changing a parameter type or
        /// order here changes the event contract for every client.
        /// </summary>
        public delegate void ComSystemKeyEventHandler(byte keyCode, byte keyState);
        public event ComSystemKeyEventHandler OnSystemKeyEvent;

        public delegate void ComSystemActionHandler(types.ResultCode resultCode, types.ActionState actionState);
        public event ComSystemActionHandler OnSystemAction;

        public delegate void ComSystemBatteryStateHandler(int batteryState);
        public event ComSystemBatteryStateHandler OnSystemBatteryState;

        /// <summary>
        /// Trigger-mode events carry the interop TriggerMode that SystemTriggerModeHandlerProc
        /// converts from the library OperationMode.
        /// </summary>
        public delegate void ComSystemTriggerModeHandler(types.TriggerMode triggerMode);
        public event ComSystemTriggerModeHandler OnSystemTriggerMode;

        /// <summary>
        /// The value delivered here is the one cast from the transport ConnectState in
        /// SystemConnectionStateHandlerProc, after any disconnect delay.
        /// </summary>
        public delegate void ComSystemConnectionStateHandler(types.ConnectionState connectState);
        public event ComSystemConnectionStateHandler OnSystemConnectionState;

        /// <summary>
        /// The LPWStr attributes marshal the EPC and data strings to COM sinks as null-terminated
        /// UTF-16 pointers.
        /// </summary>
        public delegate void ComAccessResultHandler(types.ResultCode resultCode, types.ActionState actionState,
            [MarshalAs(UnmanagedType.LPWStr)] string epc, [MarshalAs(UnmanagedType.LPWStr)] string data, float rssi, float phase, float frequency);
        /// <summary>
        /// Raised only from RfidUhfAccessResultHandlerProc, after the result code and action state
        /// have been converted.
        /// </summary>
        public event ComAccessResultHandler OnRfidUhfAccessResult;

        /// <summary>
        /// Uses the same LPWStr marshaling as the access-result EPC, so inventory and access events
        /// deliver EPC text in one form.
        /// </summary>
        public delegate void ComRfidUhfInventoryHandler([MarshalAs(UnmanagedType.LPWStr)] string epc, float rssi, float phase, float frequency);
        public event ComRfidUhfInventoryHandler OnRfidUhfInventory;

        public delegate void ComRfidUhfPowerGainChangeHandler(int power);
        public event ComRfidUhfPowerGainChangeHandler OnRfidUhfPowerGainChange;

        /// <summary>
        /// The barcode strings carry no MarshalAs attribute, so they use the default string
        /// marshaling for COM events.
        /// </summary>
        public delegate void ComBarcodeDecodeDataHandler(types.BarcodeType barcodeType, string barcodeId, string barcodeData);
        public event ComBarcodeDecodeDataHandler OnBarcodeDecodeData;

        // Draderio Base Method
        public types.ResultCode Open(types.ReaderType readerType, types.ConnectType connectType, string portName)
        {
            // Error policy for connection, query and getter methods: the error is logged through
            // Trace, then rethrown. An ATException is replaced by a plain Exception that carries
            // only its message, so COM clients receive the text without the library exception
            // type.
            try
            {
                // Only WiFi selects the Wifi transport. Any other ConnectType value, including a
                // number with no declared member, falls through to USB. For example, both the USB
                // member and an undeclared number connect over USB.
                transport.types.ConnectType transportType = connectType == types.ConnectType.WiFi ?
                    transport.types.ConnectType.Wifi : transport.types.ConnectType.USB;

                // The library result is cast to the interop ResultCode by numeric value.
                return (types.ResultCode)_readerEx.ConnectReader((com.draderio.lib.types.DeviceType)readerType, transportType, portName);
            }
            catch (ATException ex)
            {
                // The trace line joins the class name, the method name and the exception message
                // with commas.
                System.Diagnostics.Trace.WriteLine("SelnoFen, Open, " + ex.Message);
                // Only the message survives. The ATException code is not carried into the new
                // exception, whereas the return-code methods further down hand back getCode
                // instead.
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                // Other exceptions, such as a null reference from a disposed instance, are logged
                // the same way.
                System.Diagnostics.Trace.WriteLine("SelnoFen, Open, " + ex.Message);
                // The same exception object is thrown on, so its type reaches the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Close only disconnects. It leaves _readerEx and every handler in place, so the instance
        /// stays usable afterwards, which is not true after Dispose.
        /// </summary>
        public void Close()
        {
            try
            {
                // Errors from disconnecting propagate to the caller in the same way as in Open.
                _readerEx.DisconnectReader();
            }
            catch (ATException ex)
            {
                // As in Open, the ATException is reduced to its message before it reaches the
                // caller.
                System.Diagnostics.Trace.WriteLine("SelnoFen, Close, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Open, " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Teardown order matters. The reader is disconnected first, while the handlers are still
        /// attached, so the final connection-state event can still reach clients.
        /// </summary>
        public void Dispose()
        {
            // DisconnectReader is only called when a connection exists, so disposing a
            // never-opened instance does not call it.
            if (_readerEx.Connected) _readerEx.DisconnectReader();
            // Handlers are detached before the library object is disposed, so no late callback can
            // run into this wrapper during or after disposal.
            _readerEx.SystemActionHandler = null;
            // These nine assignments mirror the nine in the constructor. A handler added there
            // must be cleared here as well.
            _readerEx.SystemBatteryStateHandler = null;
            _readerEx.SystemConnectionStateHandler = null;
            _readerEx.SystemKeyEventHandler = null;
            _readerEx.SystemOperationModeHandler = null;
            _readerEx.RfidUhfInventoryHandler = null;
            _readerEx.RfidUhfAccessResultHandler = null;
            _readerEx.RfidUhfPowerGainChangeHandler = null;
            _readerEx.BarcodeDecodeDataHandler = null;

            // Unlike the other methods, Dispose catches nothing, and any exception goes straight
            // to the caller.
            _readerEx.Dispose();
            // Cleared so that the reader object can be collected. Any later call on this instance
            // then fails with a null reference.
            _readerEx = null;
        }

        /// <summary>
        /// Reads the live DeviceType and casts it by value to ReaderType. This is the reverse of
        /// the cast Open applies to readerType.
        /// </summary>
        public types.ReaderType GetReaderType()
        {
            try
            {
                // Getters read live properties from the library. A failure, such as no connection,
                // follows the log-and-rethrow policy.
                return (types.ReaderType)_readerEx.DeviceType;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetReaderType, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetReaderType, " + ex.Message);
                throw ex;
            }
        }
        public string GetReaderName()
        {
            try
            {
                // The name is read from the library property on every call. Nothing is cached in
                // this wrapper.
                return _readerEx.DeviceName;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetReaderName, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetReaderName, " + ex.Message);
                throw ex;
            }
        }
        public string GetAddress()
        {
            try
            {
                // The library's Address text is returned unchanged. The wrapper does not format it
                // by transport type.
                return _readerEx.Address;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAddress, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAddress, " + ex.Message);
                throw ex;
            }
        }
        public types.ConnectionState GetConnectionState()
        {
            try
            {
                // Like the connection-state forwarder, this converts by numeric value, so the
                // interop ConnectionState must stay aligned with the library's values.
                return (types.ConnectionState)_readerEx.ConnectionState;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetConnectionState, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetConnectionState, " + ex.Message);
                throw ex;
            }
        }
        public string GetSystemVersion()
        {
            try
            {
                // The version text is passed through unchanged.
                return _readerEx.SystemVersion;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSystemVersion, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSystemVersion, " + ex.Message);
                throw ex;
            }
        }

        public types.ActionState GetAction()
        {
            try
            {
                // Returns the current action state, cast by value into the same interop enum that
                // OnSystemAction reports.
                return (types.ActionState)_readerEx.ActionState;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAction, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAction, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode Reset()
        {
            try
            {
                // Reset, Default, LoadStoredData and RemoveAllStoredData return the library's own
                // result code cast by value rather than a fixed NoError. They still throw on
                // exceptions.
                return (types.ResultCode)_readerEx.Reset();
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Reset, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Reset, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode Default()
        {
            try
            {
                // A result other than NoError is passed back as it is, not turned into an
                // exception. Callers must check both the code and for a thrown exception.
                return (types.ResultCode)_readerEx.Default();
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Default, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Default, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode LoadStoredData()
        {
            try
            {
                // The library's code is returned directly. Any data the operation produces is not
                // returned by this method.
                return (types.ResultCode)_readerEx.LoadStoredData();
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, LoadStoredData, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, LoadStoredData, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode RemoveAllStoredData()
        {
            try
            {
                // The library's result code comes back as it is. This wrapper asks for no
                // confirmation and keeps no copy of the removed data.
                return (types.ResultCode)_readerEx.RemoveAllStoredData();
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, RemoveAllStoredData, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, RemoveAllStoredData, " + ex.Message);
                throw ex;
            }
        }
        public types.TriggerMode GetTriggerMode()
        {
            try
            {
                // The library property is an OperationMode, as the cast in SetTriggerMode shows,
                // so the interop TriggerMode is reached by numeric value.
                return (types.TriggerMode)_readerEx.TriggerMode;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetTriggerMode, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetTriggerMode, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetTriggerMode(types.TriggerMode mode)
        {
            // Although it returns a ResultCode, this setter follows the throw policy. Success
            // always yields NoError, and any failure throws instead of returning a code.
            try
            {
                // This is the reverse of the cast used for trigger-mode events. A mode set here
                // and later reported by the event maps to the same member.
                _readerEx.TriggerMode = (reader.types.OperationMode)mode;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetTriggerMode, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetTriggerMode, " + ex.Message);
                throw ex;
            }
        }
        public bool GetEnableActionKey()
        {
            try
            {
                // The flag is read live on each call.
                return _readerEx.EnableActionKey;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableActionKey, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableActionKey, " + ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Setters in this group report NoError whenever the property assignment does not throw. A
        /// library failure still surfaces as an exception, not as a result code.
        /// </summary>
        public types.ResultCode SetEnableActionKey(bool enable)
        {
            try
            {
                // The assignment is the whole operation. The NoError that follows only means the
                // assignment did not throw.
                _readerEx.EnableActionKey = enable;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableActionKey, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableActionKey, " + ex.Message);
                throw ex;
            }
        }
        public int GetAutoOffTime()
        {
            try
            {
                // The value is returned in the library's own units, with no scaling by the
                // wrapper.
                return _readerEx.AutoOffTime;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAutoOffTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAutoOffTime, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetAutoOffTime(int time)
        {
            try
            {
                // No range check is made here. An out-of-range value is left to the library, and a
                // rejection surfaces as an exception, not as a code.
                _readerEx.AutoOffTime = time;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetAutoOffTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetAutoOffTime, " + ex.Message);
                throw ex;
            }
        }
        public string GetTime()
        {
            try
            {
                // Reader time is exchanged as text in both directions, and the wrapper does not
                // parse it.
                return _readerEx.ReaderTime;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetTime, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetTime(string time)
        {
            try
            {
                // The string is forwarded unparsed, so its format must be one the library accepts.
                // Otherwise the failure is thrown.
                _readerEx.ReaderTime = time;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetTime, " + ex.Message);
                throw ex;
            }
        }
        public string GetSerialNumber()
        {
            try
            {
                // The serial number text is returned as the library gives it.
                return _readerEx.SerialNumber;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSerialNumber, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSerialNumber, " + ex.Message);
                throw ex;
            }
        }

        public int GetCountOfStoreData()
        {
            try
            {
                // The count is read live, so it reflects the reader at the moment of the call.
                return _readerEx.CountOfStoredData;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetCountOfStoreData, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetCountOfStoreData, " + ex.Message);
                throw ex;
            }
        }

        public bool GetEnableStoredMode()
        {
            try
            {
                return _readerEx.EnableStoredMode;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableStoredMode, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableStoredMode, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetEnableStoredMode(bool enable)
        {
            try
            {
                // Follows the throw policy for setters: NoError is returned only once the
                // assignment completes.
                _readerEx.EnableStoredMode = enable;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableStoredMode, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableStoredMode, " + ex.Message);
                throw ex;
            }
        }

        public types.NotifyTimeType GetButtonNotifyTime()
        {
            try
            {
                // Converted by value from the library's reader.types.NotifyTimeType.
                // SetButtonNotifyTime uses the same pair in the opposite direction.
                return (types.NotifyTimeType)_readerEx.ButtonNotifyTime;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetButtonNotifyTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetButtonNotifyTime, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetButtonNotifyTime(types.NotifyTimeType notifyTimeType)
        {
            try
            {
                // This is the reverse cast from the interop NotifyTimeType, so both enum sets must
                // keep the same numeric values.
                _readerEx.ButtonNotifyTime = (reader.types.NotifyTimeType)notifyTimeType;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetButtonNotifyTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetButtonNotifyTime, " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// The value is copied into a new interop NotifyMethod through its integer value. The
        /// caller therefore never holds the library's own object, and changing it has no effect
        /// until it is passed to SetButtonNotify.
        /// </summary>
        public NotifyMethod GetButtonNotify()
        {
            try
            {
                // A fresh interop object is built on each call, so two calls return two
                // independent objects.
                NotifyMethod value = new NotifyMethod();
                // ButtonNotify is read once. If that property returned null, getValue would throw
                // a null reference, which the throw policy logs and rethrows.
                value.setValue(_readerEx.ButtonNotify.getValue());

                return value;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetButtonNotify, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetButtonNotify, " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// The interop NotifyMethod is converted to the library type through its integer value. The
        /// reader only changes when this property is assigned.
        /// </summary>
        public types.ResultCode SetButtonNotify(NotifyMethod notify)
        {
            try
            {
                // A null notify argument fails at getValue with a null reference. Under the throw
                // policy, that failure is logged and rethrown.
                reader.parameters.NotifyMethod value = new reader.parameters.NotifyMethod();
                value.setValue(notify.getValue());

                // Assigning the property is the only step that changes the reader. The wrapper
                // keeps no reference to the new object.
                _readerEx.ButtonNotify = value;

                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetButtonNotify, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetButtonNotify, " + ex.Message);
                throw ex;
            }
        }

        public NotifyMethod GetAlertNotify()
        {
            try
            {
                // Built the same way as GetButtonNotify, but from the AlertNotify property.
                NotifyMethod value = new NotifyMethod();

                // The library value is read once into an int, and the interop object is built from
                // that snapshot.
                value.setValue(_readerEx.AlertNotify.getValue());

                return value;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAlertNotify, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAlertNotify, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetAlertNotify(NotifyMethod notify)
        {
            try
            {
                // Mirrors SetButtonNotify for the alert setting, and a null notify throws in the
                // same way.
                reader.parameters.NotifyMethod value = new reader.parameters.NotifyMethod();
                value.setValue(notify.getValue());

                _readerEx.AlertNotify = value;

                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetAlertNotify, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetAlertNotify, " + ex.Message);
                throw ex;
            }
        }

        public bool IsAvailableRfidUhf()
        {
            try
            {
                // Module availability is read from the library on each call. Nothing in this
                // wrapper blocks RFID or barcode methods when the flag is false.
                return _readerEx.IsAvailableRfidUhf;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, IsAvailableRfidUhf, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, IsAvailableRfidUhf, " + ex.Message);
                throw ex;
            }
        }
        public bool IsAvailableRfidHf()
        {
            try
            {
                // Read live, like the UHF flag.
                return _readerEx.IsAvailableRfidHf;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, IsAvailableRfidHf, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, IsAvailableRfidHf, " + ex.Message);
                throw ex;
            }
        }

        public bool IsAvailableBarcode()
        {
            try
            {
                // Read live, like the RFID flags.
                return _readerEx.IsAvailableBarcode;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, IsAvailableBarcode, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, IsAvailableBarcode, " + ex.Message);
                throw ex;
            }
        }

        public string GetRfidUhfVersion()
        {
            try
            {
                // The UHF module version string is passed through unchanged. It is separate from
                // the system version and the barcode version.
                return _readerEx.RfidUhfVersion;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetRfidUhfVersion, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetRfidUhfVersion, " + ex.Message);
                throw ex;
            }
        }

        public int GetPower()
        {
            try
            {
                // Power is read as the library's int. SetPower passes the same kind of int back
                // without conversion.
                return _readerEx.Power;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetPower, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetPower, " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// From here on, most RFID setters and all tag operations use a different error policy:
        /// they never throw. An ATException yields its own code, and any other exception yields
        /// SystemError. Callers must check the returned code.
        /// </summary>
        public types.ResultCode SetPower(int power)
        {
            try
            {
                // The value is assigned without a check against GetPowerRange. The library decides
                // whether to accept it, and a rejection comes back as its ATException code.
                _readerEx.Power = power;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetPower, " + ex.Message);
                // For example, an ATException whose getCode equals an interop ResultCode value is
                // returned as that member. A code with no interop member is returned as an unnamed
                // number.
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetPower, " + ex.Message);
                // SystemError covers every other failure. The original message survives only in
                // the Trace output.
                return types.ResultCode.SystemError;
            }
        }

        public bool GetEnableContinuousMode()
        {
            try
            {
                // Getters in this RFID group keep the throw policy, even where the paired setter
                // returns codes.
                return _readerEx.EnableContinuousMode;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableContinuousMode, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableContinuousMode, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetEnableContinuousMode(bool enable)
        {
            try
            {
                _readerEx.EnableContinuousMode = enable;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableContinuousMode, " + ex.Message);
                // The library's error code is returned in place of an exception, so a caller that
                // ignores the result misses the failure.
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableContinuousMode, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public types.GlobalBandType GetGlobalBandType()
        {
            try
            {
                // The library's GlobalBand value is cast by value to the interop GlobalBandType.
                return (types.GlobalBandType)_readerEx.GlobalBand;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetGlobalBandType, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetGlobalBandType, " + ex.Message);
                throw ex;
            }
        }

        public bool GetEnableReportRssi()
        {
            try
            {
                return _readerEx.EnableReportRssi;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableReportRssi, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableReportRssi, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetEnableReportRssi(bool enable)
        {
            try
            {
                _readerEx.EnableReportRssi = enable;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableReportRssi, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableReportRssi, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public int GetOperationTime()
        {
            try
            {
                // OperationTime, InventoryTime and IdleTime are plain ints passed through in the
                // library's units. No relation between them is checked here.
                return _readerEx.OperationTime;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetOperationTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetOperationTime, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetOperationTime(int time)
        {
            try
            {
                // The wrapper does not check this value against the inventory or idle times. Any
                // rejection from the library comes back as a returned code.
                _readerEx.OperationTime = time;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetOperationTime, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetOperationTime, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public int GetInventoryTime()
        {
            try
            {
                return _readerEx.InventoryTime;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetInventoryTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetInventoryTime, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetInventoryTime(int time)
        {
            try
            {
                // The time is forwarded unchanged, and failures follow the return-code policy of
                // this group.
                _readerEx.InventoryTime = time;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetInventoryTime, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetInventoryTime, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public int GetIdleTime()
        {
            try
            {
                return _readerEx.IdleTime;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetIdleTime, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetIdleTime, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetIdleTime(int time)
        {
            try
            {
                // The idle time is assigned independently of the other two times and returns
                // NoError when the assignment does not throw.
                _readerEx.IdleTime = time;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetIdleTime, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetIdleTime, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public bool GetEnableFilterMode()
        {
            try
            {
                return _readerEx.EnableFilterMode;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableFilterMode, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetEnableFilterMode, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetEnableFilterMode(bool enable)
        {
            try
            {
                // The filter flag is set on its own. Any filter content is configured through
                // other library settings.
                _readerEx.EnableFilterMode = enable;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableFilterMode, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetEnableFilterMode, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public types.AlgorithmType GetAlgorithmType()
        {
            try
            {
                // AlgorithmType maps by value from the library's
                // module.rfid.uhf.types.AlgorithmType.
                return (types.AlgorithmType)_readerEx.AlgorithmType;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAlgorithmType, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetAlgorithmType, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetAlgorithmType(types.AlgorithmType type)
        {
            try
            {
                // This is the reverse cast. An interop value with no library member is still
                // passed as a number, for the library to accept or reject.
                _readerEx.AlgorithmType = (module.rfid.uhf.types.AlgorithmType)type;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetAlgorithmType, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetAlgorithmType, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public int GetStartQ()
        {
            try
            {
                // StartQ, MinQ and MaxQ are read and written one at a time. This wrapper does not
                // check that MinQ, StartQ and MaxQ are in order, so any ordering rule belongs to
                // the library.
                return _readerEx.StartQ;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetStartQ, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetStartQ, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetStartQ(int q)
        {
            try
            {
                // Each Q setter is a separate library call. When several are changed, the returned
                // code of each call shows which one the library rejected.
                _readerEx.StartQ = q;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetStartQ, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetStartQ, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public int GetMinQ()
        {
            try
            {
                return _readerEx.MinQ;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetMinQ, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetMinQ, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetMinQ(int q)
        {
            try
            {
                // MinQ is assigned on its own, with the same return-code policy as StartQ.
                _readerEx.MinQ = q;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetMinQ, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetMinQ, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public int GetMaxQ()
        {
            try
            {
                return _readerEx.MaxQ;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetMaxQ, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetMaxQ, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetMaxQ(int q)
        {
            try
            {
                // MaxQ is assigned on its own, with the same return-code policy as StartQ.
                _readerEx.MaxQ = q;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetMaxQ, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetMaxQ, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        /// <summary>
        /// Min and max are copied into a new interop PowerRange, so the result does not track later
        /// changes on the reader.
        /// </summary>
        public PowerRange GetPowerRange()
        {
            try
            {
                PowerRange data = new PowerRange();
                // The property is read once into a local, so min and max come from the same
                // library object.
                com.draderio.lib.module.rfid.uhf.parameters.PowerRange range = _readerEx.PowerRange;
                data.setMin(range.getMin());
                data.setMax(range.getMax());

                return data;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetPowerRange, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetPowerRange, " + ex.Message);
                throw ex;
            }
        }
        public types.QuerySL GetQuerySL()
        {
            try
            {
                // QuerySL corresponds to the library's SelectFlag, as the cast in SetQuerySL
                // shows. The pairing rests only on numeric values.
                return (types.QuerySL)_readerEx.QuerySL;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetQuerySL, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetQuerySL, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetQuerySL(types.QuerySL querySL)
        {
            try
            {
                // The interop QuerySL is cast by value to the library SelectFlag.
                _readerEx.QuerySL = (module.rfid.uhf.types.SelectFlag)querySL;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetQuerySL, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetQuerySL, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public types.QueryTarget GetQueryTarget()
        {
            try
            {
                // QueryTarget corresponds to the library's SessionFlag, as the cast in
                // SetQueryTarget shows.
                return (types.QueryTarget)_readerEx.QueryTarget;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSessionFlag, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSessionFlag, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetQueryTarget(types.QueryTarget queryTarget)
        {
            try
            {
                // The interop QueryTarget is cast by value to the library SessionFlag.
                _readerEx.QueryTarget = (module.rfid.uhf.types.SessionFlag)queryTarget;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSessionFlag, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSessionFlag, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.QuerySession GetQuerySession()
        {
            try
            {
                // QuerySession corresponds to the library's SessionTarget, as the cast in
                // SetQuerySession shows.
                return (types.QuerySession)_readerEx.QuerySession;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetQuerySession, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetQuerySession, " + ex.Message);
                throw ex;
            }
        }

        public types.ResultCode SetQuerySession(types.QuerySession querySession)
        {
            try
            {
                // The interop QuerySession is cast by value to the library SessionTarget.
                _readerEx.QuerySession = (module.rfid.uhf.types.SessionTarget)querySession;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetQuerySession, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetQuerySession, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        /// <summary>
        /// The index selects one select-mask slot. Its valid range is enforced by the library, and
        /// a bad index follows each method's error policy: getters throw and setters return a code.
        /// </summary>
        public bool GetSelectMask6cEnabled(int index)
        {
            try
            {
                // The index is passed unchanged, so slot numbering follows the library.
                return _readerEx.GetSelectMask6cEnabled(index);
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cEnabled, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cEnabled, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetSelectMask6cEnabled(int index, bool enabled)
        {
            try
            {
                // Only the enabled flag is sent. The slot's other fields are not passed in this
                // call.
                _readerEx.SetSelectMask6cEnabled(index, enabled);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cEnabled, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cEnabled, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.Mask6cTarget GetSelectMask6cTarget(int index)
        {
            try
            {
                // The library's Mask6cTarget is cast by value to the interop type.
                return (types.Mask6cTarget)_readerEx.GetSelectMask6cTarget(index);
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cTarget, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cTarget, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetSelectMask6cTarget(int index, types.Mask6cTarget target)
        {
            try
            {
                // The interop target is cast back to the library's Mask6cTarget for this single
                // slot.
                _readerEx.SetSelectMask6cTarget(index, (module.rfid.uhf.types.Mask6cTarget)target);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cTarget, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cTarget, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.Mask6cAction GetSelectMask6cAction(int index)
        {
            try
            {
                // The library's Mask6cAction is cast by value to the interop type.
                return (types.Mask6cAction)_readerEx.GetSelectMask6cAction(index);
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cAction, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cAction, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetSelectMask6cAction(int index, types.Mask6cAction action)
        {
            try
            {
                // The interop action is cast back to the library's Mask6cAction for this single
                // slot.
                _readerEx.SetSelectMask6cAction(index, (module.rfid.uhf.types.Mask6cAction)action);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cAction, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cAction, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.BankType GetSelectMask6cBank(int index)
        {
            try
            {
                // Converted by value to the interop BankType, the same enum that ReadMemory6C and
                // WriteMemory6C accept.
                return (types.BankType)_readerEx.GetSelectMask6cBank(index);
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cBank, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cBank, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetSelectMask6cBank(int index, types.BankType bank)
        {
            try
            {
                // The interop bank is cast back to the library's BankType for this single slot.
                _readerEx.SetSelectMask6cBank(index, (module.rfid.uhf.types.BankType)bank);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cBank, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cBank, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public int GetSelectMask6cOffset(int index)
        {
            try
            {
                // The offset is returned as the library's int, in the library's units.
                return _readerEx.GetSelectMask6cOffset(index);
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cOffset, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cOffset, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetSelectMask6cOffset(int index, int offset)
        {
            try
            {
                // The offset is passed unchanged. Range checks, if any, belong to the library and
                // come back as a code.
                _readerEx.SetSelectMask6cOffset(index, offset);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cOffset, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cOffset, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        /// <summary>
        /// Only length and pattern are copied into the interop type. Any other state on the library
        /// object is not exposed.
        /// </summary>
        public Mask6cPattern GetSelectMask6cPattern(int index)
        {
            try
            {
                // The library object is read once. A null result would fail at getLength and
                // follow the throw policy.
                com.draderio.lib.module.rfid.uhf.parameters.Mask6cPattern value = _readerEx.GetSelectMask6cPattern(index);

                Mask6cPattern data = new Mask6cPattern();
                data.setLength(value.getLength());
                data.setPattern(value.getPattern());

                return data;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cPattern, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6cPattern, " + ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// The caller's pattern is copied into a fresh library object, so later changes to the
        /// argument do not affect the reader.
        /// </summary>
        public types.ResultCode SetSelectMask6cPattern(int index, Mask6cPattern pattern)
        {
            try
            {
                // A null pattern argument fails at getLength with a null reference and is returned
                // as SystemError.
                com.draderio.lib.module.rfid.uhf.parameters.Mask6cPattern value = new com.draderio.lib.module.rfid.uhf.parameters.Mask6cPattern();
                value.setLength(pattern.getLength());
                value.setPattern(pattern.getPattern());

                _readerEx.SetSelectMask6cPattern(index, value);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cPattern, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6cPattern, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        /// <summary>
        /// Sets all fields of one mask slot in a single call: target, action, bank, offset, length,
        /// pattern and the used flag. The used flag is copied like the other fields.
        /// </summary>
        public types.ResultCode SetSelectMask6c(int index, SelectMask6cParam param)
        {
            try
            {
                // A null param fails at its first getter and is returned as SystemError before
                // anything reaches the reader.
                com.draderio.lib.module.rfid.uhf.parameters.SelectMask6cParam value =
                    new com.draderio.lib.module.rfid.uhf.parameters.SelectMask6cParam();

                // Target, action and bank are cast to the library enums by value. Offset, length,
                // pattern and the used flag are copied as they are.
                value.setTarget((module.rfid.uhf.types.Mask6cTarget)param.getTarget());
                value.setAction((module.rfid.uhf.types.Mask6cAction)param.getAction());
                value.setBank((module.rfid.uhf.types.BankType)param.getBank());
                value.setOffset(param.getOffset());
                value.setLength(param.getLength());
                value.setPattern(param.getPattern());
                value.setUsed(param.isUsed());

                // The whole slot goes to the library in one call, unlike the per-field setters
                // above.
                _readerEx.SetSelectMask6c(index, value);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6c, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSelectMask6c, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        /// <summary>
        /// This is the field-for-field mirror of SetSelectMask6c. A field added to one conversion
        /// must be added to the other.
        /// </summary>
        public SelectMask6cParam GetSelectMask6c(int index)
        {
            try
            {
                com.draderio.lib.module.rfid.uhf.parameters.SelectMask6cParam param = _readerEx.GetSelectMask6c(index);

                SelectMask6cParam data = new SelectMask6cParam();
                // No casts are written here, so the interop setters receive the library's values
                // as they are returned.
                data.setTarget(param.getTarget());
                data.setAction(param.getAction());
                data.setBank(param.getBank());
                data.setOffset(param.getOffset());
                data.setLength(param.getLength());
                data.setPattern(param.getPattern());
                data.setUsed(param.isUsed());

                return data;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6c, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSelectMask6c, " + ex.Message);
                throw ex;
            }
        }

        public int GetCurrentLinkProfile()
        {
            try
            {
                // The current and default link profiles are separate ints, and setting one does
                // not touch the other in this wrapper.
                return _readerEx.CurrentLinkProfile;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetCurrentLinkProfile, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetCurrentLinkProfile, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetCurrentLinkProfile(int linkProfile)
        {
            try
            {
                // The profile number is passed unchanged, and the library decides whether it is
                // valid.
                _readerEx.CurrentLinkProfile = linkProfile;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetCurrentLinkProfile, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetCurrentLinkProfile, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public int GetDefaultLinkProfile()
        {
            try
            {
                return _readerEx.DefaultLinkProfile;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetDefaultLinkProfile, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetDefaultLinkProfile, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetDefaultLinkProfile(int linkProfile)
        {
            try
            {
                // The default profile is assigned on its own, with the same return-code policy.
                _readerEx.DefaultLinkProfile = linkProfile;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetDefaultLinkProfile, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetDefaultLinkProfile, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public int GetCWDelay()
        {
            try
            {
                // The CW delay is an int passed through in the library's units.
                return _readerEx.CWDelay;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetCWDelay, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetCWDelay, " + ex.Message);
                throw ex;
            }
        }
        public types.ResultCode SetCWDelay(int delay)
        {
            try
            {
                // The delay is forwarded unchanged, and failures return a code instead of
                // throwing.
                _readerEx.CWDelay = delay;
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetCWDelay, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetCWDelay, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public types.ResultCode StopUhfOperation()
        {
            try
            {
                // The stop request returns the library's own code. Exceptions are converted as in
                // the other tag operations.
                return (types.ResultCode)_readerEx.StopUhfOperation();
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, StopUhfOperation, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, StopUhfOperation, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        /// <summary>
        /// The inventory always uses the Ascii data format, so results arrive through
        /// OnRfidUhfInventory as text. The returned code reports only whether the operation
        /// started.
        /// </summary>
        public types.ResultCode Inventory6C()
        {
            try
            {
                // DataFormat.Char is fixed here, so clients cannot choose another format through
                // this method.
                return (types.ResultCode)_readerEx.Inventory6C(ReaderEx.DataFormat.Char);
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Inventory6C, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Inventory6C, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.ResultCode Inventory6B()
        {
            try
            {
                // No data format is passed for the 6B inventory, unlike Inventory6C.
                return (types.ResultCode)_readerEx.Inventory6B();
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Inventory6B, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Inventory6B, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        /// <summary>
        /// The word pointer and word count are passed through unchanged in 16-bit word units. The
        /// Ascii format governs how the read data is reported in OnRfidUhfAccessResult.
        /// </summary>
        public types.ResultCode ReadMemory6C(types.BankType bank, int wordPtr, int wordCount, string password)
        {
            try
            {
                // The bank is cast to the library BankType, and the password is forwarded as
                // given. The same DataFormat.Char as Inventory6C is used.
                return (types.ResultCode)_readerEx.ReadMemory6C((module.rfid.uhf.types.BankType)bank, wordPtr, wordCount, password, ReaderEx.DataFormat.Char);
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Inventory6B, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Inventory6B, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.ResultCode ReadMemory6B(int offset, int length, string password)
        {
            try
            {
                // Offset and length pass through unchanged for the 6B read, and no data format
                // argument is taken.
                return (types.ResultCode)_readerEx.ReadMemory6B(offset, length, password);
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, ReadMemory6B, " + ex.Message);
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, ReadMemory6B, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        /// <summary>
        /// The data string is interpreted in the Ascii format, the same format used for reads.
        /// </summary>
        public types.ResultCode WriteMemory6C(types.BankType bank, int wordPtr, string data, string password)
        {
            try
            {
                // The bank is cast by value. The data and password strings are forwarded unchanged
                // with DataFormat.Char.
                return (types.ResultCode)_readerEx.WriteMemory6C((module.rfid.uhf.types.BankType)bank, wordPtr, data, password, ReaderEx.DataFormat.Char);
            }
            catch (ATException ex)
            {
                // An ATException here is turned into its code without being logged to Trace.
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, WriteMemory6C, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.ResultCode WriteMemory6B(int offset, string data, string password)
        {
            try
            {
                // The 6B write takes offset, data and password as given, with no format argument.
                return (types.ResultCode)_readerEx.WriteMemory6B(offset, data, password);
            }
            catch (ATException ex)
            {
                // As in WriteMemory6C, the ATException path returns its code without a Trace line.
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, WriteMemory6B, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        /// <summary>
        /// The param and password are handed to the library as given. The outcome is reported both
        /// by the returned code and through OnRfidUhfAccessResult.
        /// </summary>
        public types.ResultCode Lock6C(Lock6cParam param, string password)
        {
            try
            {
                // Lock6cParam goes to the library directly, with no conversion object, unlike the
                // select-mask setters.
                return (types.ResultCode)_readerEx.Lock6C(param, password);
            }
            catch (ATException ex)
            {
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Lock6C, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.ResultCode Permalock6C(PermaLock6cParam param, string password)
        {
            try
            {
                // PermaLock6cParam also goes to the library directly, together with the password.
                return (types.ResultCode)_readerEx.Permalock6C(param, password);
            }
            catch (ATException ex)
            {
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Permalock6C, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        public types.ResultCode Lock6B(string password)
        {
            try
            {
                // The 6B lock takes only the password.
                return (types.ResultCode)_readerEx.Lock6B(password);
            }
            catch (ATException ex)
            {
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Lock6B, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
        /// <summary>
        /// The library handles the password as given. The returned code is the only synchronous
        /// outcome, and further results arrive through access-result events.
        /// </summary>
        public types.ResultCode Kill6C(string password)
        {
            try
            {
                return (types.ResultCode)_readerEx.Kill6C(password);
            }
            catch (ATException ex)
            {
                // Like the other tag operations here, the ATException code is returned without a
                // Trace line.
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, Kill6C, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        // Draderio Barcode Method
        public string GetBarcodeVersion()
        {
            // This method has no try block. Any exception, ATException included, reaches the
            // caller unchanged and unlogged.
            return _readerEx.BarcodeVersion;
        }

        /// <summary>
        /// StartDecode and StopDecode catch nothing either. A library failure is thrown to the
        /// caller with its own exception type.
        /// </summary>
        public types.ResultCode StartDecode()
        {
            // Decoded data is delivered asynchronously through OnBarcodeDecodeData.
            return (types.ResultCode)_readerEx.StartDecode();
        }

        public types.ResultCode StopDecode()
        {
            // The stop code is the library's own, and nothing is logged on this path.
            return (types.ResultCode)_readerEx.StopDecode();
        }

        public types.ResultCode DefaultSymbols()
        {
            try
            {
                // No library result is used here, so NoError is reported once the call returns.
                _readerEx.DefaultSymbols();
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, DefaultSymbols, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public types.ResultCode EnableAllSymbols(bool enable)
        {
            try
            {
                // One flag turns every symbology on or off. Control of individual symbologies goes
                // through SetSymbolState.
                _readerEx.EnableAllSymbols(enable);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, EnableAllSymbols, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }

        public SymbolStateList GetSymbolState()
        {
            // The list is created before the library call, so an empty symbol set returns an empty
            // list rather than null.
            SymbolStateList list = new SymbolStateList();
            try
            {
                // If the library returned null, getCount would throw, and the throw policy would
                // apply.
                com.draderio.lib.module.barcode.parameters.SymbolStateList symbol = _readerEx.GetSymbolState();

                // Each type and used-flag pair is copied by index in library order. A count of
                // zero skips the loop.
                for (int i = 0; i < symbol.getCount(); i++)
                {
                    // For example, a library list with three entries is copied as indices 0, 1 and
                    // 2, keeping each type paired with its own used flag.
                    list.add(symbol.getType(i), symbol.getUsed(i));
                }

                return list;
            }
            catch (ATException ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSymbolState, " + ex.Message);
                throw new Exception(ex.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, GetSymbolState, " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// The caller's list is rebuilt as a library list in the same order. An empty list is still
        /// sent to the reader as an empty set.
        /// </summary>
        public types.ResultCode SetSymbolState(SymbolStateList list)
        {
            // The library list is built outside the try, so an exception from its constructor
            // would reach the caller instead of becoming a code.
            com.draderio.lib.module.barcode.parameters.SymbolStateList param = new com.draderio.lib.module.barcode.parameters.SymbolStateList();
            try
            {
                // A null list fails at getCount and is returned as SystemError, and nothing is
                // sent to the reader in that case.
                for (int i = 0; i < list.getCount(); i++)
                {
                    // Each interop type is cast by value to the library BarcodeType.
                    param.add((BarcodeType)list.getType(i), list.getUsed(i));
                }

                // The whole set is sent in one call after the loop, so a failure while copying
                // leaves the reader unchanged.
                _readerEx.SetSymbolState(param);
                return types.ResultCode.NoError;
            }
            catch (ATException ex)
            {
                return (types.ResultCode)ex.getCode();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("SelnoFen, SetSymbolState, " + ex.Message);
                return types.ResultCode.SystemError;
            }
        }
    }
}
