/*
 * Wraps one handheld reader connection from the library behind a single object. ConnectReader
 * creates a reader and transport for a supported device, and the object registers itself as
 * listener on the reader, its UHF module and its barcode module. From then on it forwards library
 * callbacks to handler delegates assigned by the application. Device, UHF and barcode members are
 * thin pass-throughs that re-raise library failures as an ATException carrying only a result code.
 * The WaitResponse methods turn asynchronous access commands into blocking calls: they clear a
 * shared set of AutoResetEvents, send the command, then wait until the action-change,
 * access-result and IDLE callbacks have all signalled, with the outcome collected in one shared
 * WaitResponseResult. The reader field, the cached connect state and the wait flags are touched by
 * both the public members and the callbacks, and only the DISCONNECTED callback clears the reader.
 */
using System;

using com.draderio.lib.reader;
using com.draderio.lib.transport;
using com.draderio.lib.atx88;
using com.draderio.lib.reader.events;
using com.draderio.lib.module.barcode;
using com.draderio.lib.module.barcode.events;
using com.draderio.lib.module.rfid.uhf;
using com.draderio.lib.module.rfid.uhf.events;
using com.draderio.lib.module.rfid.uhf.parameters;

using com.draderio.lib.diagnostics;
using com.draderio.lib.module.barcode.parameters;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.module.rfid.uhf.types;
using com.draderio.lib.reader.parameters;
using com.draderio.lib.reader.types;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;

namespace com.draderio.lib.extension
{

    /// <summary>
    /// The three listener interfaces let a single instance receive reader state, action, operation
    /// mode, battery and key callbacks, as well as UHF tag, access result and power callbacks and
    /// barcode data. The listener methods are called by the library, while the public members are
    /// called by the application, and both groups read and write the same private fields.
    /// </summary>
    public class ReaderEx : IATEAReaderEventListener, IATRfidUhfEventListener, IATBarcodeEventListener, IDisposable
    {
        #region Variables

        /// <summary>
        /// Name passed to every transport this class creates.
        /// </summary>
        private readonly string READER_NAME = "Handheld ReaderEx";
        /// <summary>
        /// Used only when an AT388 is connected over WiFi and passed to ATransportNetwork together
        /// with the caller's address. Serial transports get no port number.
        /// </summary>
        private readonly int DEFAULT_WIFI_PORT = 3000;
        /// <summary>
        /// Checked only at the start of Dispose(bool), which makes any repeated Dispose call return
        /// at once. No other member reads it.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Holds the current library reader, or null when there is none. ConnectReader assigns it
        /// before calling connect(), and only the DISCONNECTED branch of onReaderStateChanged sets
        /// it back to null. UHF and barcode members test it explicitly. The device properties rely
        /// on their catch blocks instead.
        /// </summary>
        private ATEAReader  _reader;
        /// <summary>
        /// Holds the last state passed to onReaderStateChanged. It has no initializer, so it holds
        /// the enum's default value until the first state callback. ConnectReader and
        /// DisconnectReader both gate on it.
        /// </summary>
        private ConnectState _connectState;
        /// <summary>
        /// Signalled by onReaderStateChanged for both CONNECTED and DISCONNECTED, so the event
        /// alone does not say which of the two happened.
        /// </summary>
        private AutoResetEvent _evtConnect;
        /// <summary>
        /// Delegates assigned through the write-only properties near the end of the class. Any of
        /// them may be null, and each invocation uses ?.Invoke, so a handler that was never
        /// assigned is skipped without error.
        /// </summary>
        private SystemKeyEventHandler _systemKeyEventHandler;
        private SystemActionHandler _systemActionHandler;
        private SystemBatteryStateHandler _systemBatteryStateHandler;
        private SystemOperationModeHandler _systemOperationModeHandler;
        private SystemConnectionStateHandler _systemConnectionStateHandler;
        /// <summary>
        /// Receives access results only while no wait is in progress. During a wait, the result is
        /// written into _waitResponseResult instead and this delegate is not called.
        /// </summary>
        private RfidUhfAccessResultHandler _rfidUhfAccessResultHandler;
        /// <summary>
        /// Receives every inventoried tag string, converted according to _dataType at the moment
        /// the tag callback runs.
        /// </summary>
        private RfidUhfInventoryHandler _rfidUhfInventoryHandler;
        private RfidUhfPowerGainChangeHandler _rfidUhfPowerGainChangeHandler;
        private BarcodeDecodeDataHandler _barcodeDecodeDataHandler;
        
        // Device
        #region Device
        public bool Connected
        {
            get
            {
                // Compares the cached state only and never touches _reader, so it cannot throw. It
                // reports the state from the latest callback and can differ from ConnectionState
                // until onReaderStateChanged has run.
                return (this._connectState == ConnectState.Connected);
            }
        }

        /// <summary>
        /// Library errors are rethrown with only their code. Any other exception, including the
        /// NullReferenceException raised when there is no reader, is logged and reported as
        /// UNKNOWN. The device members below follow the same pattern.
        /// </summary>
        public DeviceType DeviceType
        {
            get
            {
                try
                {
                    // Calls the library on every access and does not cache the value.
                    return this._reader.getDeviceType();
                }
                catch (ATException de)
                {
                    // A new ATException is built from the code alone, so the caller sees the
                    // library's result code but not the original stack trace.
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    // The logged prefix is fixed text followed by the property name, so log lines
                    // can be traced back to the member that failed. Only e.Message is written, not
                    // the stack.
                    Trace.WriteLine("ReaderHelper, DeviceType Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public string DeviceName
        {
            get
            {
                try
                {
                    // Read from the library reader each time. The value comes from the device or
                    // library and is not derived here.
                    return this._reader.getDeviceName();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, DeviceName Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public string Address
        {
            get
            {
                try
                {
                    // Comes from the library reader. ConnectReader passes the caller's address or
                    // port name into the transport when the reader is created.
                    return this._reader.getAddress();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, Address Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Reads the live state from the library, unlike Connected, which reports the cached state.
        /// Returns DISCONNECTED instead of throwing when there is no reader.
        /// </summary>
        public ConnectState ConnectionState
        {
            get
            {
                try
                {
                    // The explicit null test means a missing reader reads as Disconnected instead
                    // of falling into the general catch and surfacing as UNKNOWN.
                    if (this._reader == null)
                    {
                        return ConnectState.Disconnected;
                    }
                    // This is the library's own state. It may not yet match the cached value
                    // behind Connected, because that value changes only when the state callback
                    // runs.
                    return this._reader.getState();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, ConnectState Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public string SystemVersion
        {
            get
            {
                try
                {
                    // Queries the reader object's version. RfidUhfVersion and BarcodeVersion ask
                    // the individual modules instead. The log text uses the name FwVersion.
                    return this._reader.getVersion();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, FwVersion Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Returns IDLE when there is no reader; VerifyActionState relies on this.
        /// </summary>
        public ActionState ActionState
        {
            get
            {
                try
                {
                    if (this._reader == null)
                    {
                        return ActionState.Stop;
                    }
                    // Reports the library's current action. The WaitResponse methods require this
                    // to be Stop before they send a command. SetStopState polls the library
                    // directly rather than going through this property.
                    return this._reader.getAction();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, ActionState Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public OperationMode TriggerMode
        {
            get
            {
                try
                {
                    // Maps to the library's operation mode. A mode change reported by the reader
                    // arrives separately through onReaderOperationModeChanged and is only
                    // forwarded, not stored.
                    return this._reader.getOperationMode();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, TriggerMode Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                try
                {
                    // The value is handed over without a check here. Any validation, and the error
                    // code for a rejected mode, come from the library.
                    this._reader.setOperationMode(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, TriggerMode Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public bool EnableActionKey
        {
            get
            {
                try
                {
                    // Whether the reader uses its action key, read from the library on each
                    // access.
                    return this._reader.getUseActionKey();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableActionKey Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                try
                {
                    // Forwarded directly. Key presses themselves reach the application through
                    // onKeyEvent and SystemKeyEventHandler.
                    this._reader.setUseActionKey(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableActionKey Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int AutoOffTime
        {
            get
            {
                try
                {
                    // An integer passed through unchanged in both directions. Its unit and
                    // accepted range are defined by the library, not by this class.
                    return this._reader.getAutoOffTime();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, AutoOffTime Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                try
                {
                    // Forwarded without a range check, so a rejected value shows up as the
                    // library's ATException code.
                    this._reader.setAutoOffTime(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, AutoOffTime Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Exchanged as a 14-digit string with no separators: four-digit year, month, day, 24-hour
        /// hour, minute, second.
        /// </summary>
        public String ReaderTime
        {
            get
            {
                try
                {
                    // Formats the reader's DateTime with the same 14-character pattern the setter
                    // parses.
                    return this._reader.getTime().ToString("yyyyMMddHHmmss");
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, Time Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                try
                {
                    // Parsed with a fixed culture so the thread culture cannot change the result.
                    // A string that does not match the pattern fails here and is reported as
                    // UNKNOWN.
                    DateTime dateTime = DateTime.ParseExact(value, "yyyyMMddHHmmss", new CultureInfo("ko-KR", false));
                    // Reached only after parsing succeeded, so a malformed string never produces a
                    // partial setTime call.
                    this._reader.setTime(dateTime);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, Time Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public string SerialNumber
        {
            get
            {
                try
                {
                    // Read-only. There is no setter, and the value comes from the library on every
                    // access.
                    return this._reader.getSerialNo();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, SerialNumber Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }

        }

        public int CountOfStoredData
        {
            get
            {
                try
                {
                    // The stored tag count reported by the library. LoadStoredData and
                    // RemoveAllStoredData act on that same store on the reader.
                    return this._reader.getStoredTagCount();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, CountOfStoredData Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public bool EnableStoredMode
        {
            get
            {
                try
                {
                    // Whether stored mode is on, read live from the library.
                    return this._reader.getStoredMode();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableStoredMode Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                try
                {
                    // Forwarded without a check. Reading CountOfStoredData afterwards queries the
                    // library again, since nothing here is cached.
                    this._reader.setStoredMode(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableStoredMode Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }

        }

        public NotifyTimeType ButtonNotifyTime
        {
            get
            {
                try
                {
                    // Read from the library as a NotifyTimeType value, with no conversion.
                    return this._reader.getButtonNotifyTime();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, ButtonNotifyTime Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                try
                {
                    // Passed to the library as given, and the library decides whether the value is
                    // accepted.
                    this._reader.setButtonNotifyTime(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, ButtonNotifyTime Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }

        }

        public NotifyMethod ButtonNotify
        {
            get
            {
                try
                {
                    // The notify method used for the button, separate from AlertNotify below,
                    // although both use the NotifyMethod type.
                    return this._reader.getButtonNotify();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, ButtonNotify Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                try
                {
                    // Forwarded unchanged. Setting this property does not affect AlertNotify.
                    this._reader.setButtonNotify(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, ButtonNotify Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public NotifyMethod AlertNotify
        {
            get
            {
                try
                {
                    // The notify method used for alerts, read from the library.
                    return this._reader.getAlertNotify();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, AlertNotify Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                try
                {
                    // Forwarded unchanged, and a rejection comes back as the library's code.
                    this._reader.setAlertNotify(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, AlertNotify Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// The checks run in this order: device type, link type, WiFi only for AT388, then no
        /// existing reader and a cached DISCONNECTED state. SUCCESS only means connect() returned
        /// true. The CONNECTED state itself arrives through onReaderStateChanged, so Connected may
        /// still be false right after this returns.
        /// </summary>
        public ResultCode ConnectReader(DeviceType deviceType, ConnectType connectType, string address)
        {
            // Only five device types pass this check. Any other type returns NOT_SUPPORT before a
            // reader or transport is created. For example, ATD100 with Wifi passes this check and
            // is then refused by the WiFi check two steps below.
            if (deviceType != DeviceType.AT188N && deviceType != DeviceType.AT388 && deviceType != DeviceType.ATD100 && deviceType != DeviceType.AT288 && deviceType != DeviceType.AT388N)
            {
                Trace.WriteLine(String.Format("Connect, {0} is not supported.", deviceType));
                return COMMON_ERR.NOT_SUPPORT;
            }

            // Only USB and Wifi pass. Further down, every connection except AT388 over Wifi uses
            // ATransportVcp, so USB always ends up on that transport.
            if (connectType != ConnectType.USB && connectType != ConnectType.Wifi)
            {
                Trace.WriteLine(String.Format("Connect, {0} is not supported.", connectType));
                return COMMON_ERR.NOT_SUPPORT;
            }

            // For example, AT288 with Wifi is refused here, while AT388 with Wifi continues to the
            // network transport.
            if (deviceType != DeviceType.AT388 && connectType == ConnectType.Wifi)
            {
                Trace.WriteLine(String.Format("Connect, {0} does not support WiFi.", deviceType));
                return COMMON_ERR.NOT_SUPPORT;
            }

            // _reader is cleared only in the DISCONNECTED callback, so a reader that has not
            // finished disconnecting blocks a new connection.
            if (this._reader != null || this._connectState != ConnectState.Disconnected)
            {
                Trace.WriteLine(String.Format("Connect, Could not connect. {0} - {1}", this._reader, this._connectState));
                // A busy instance and a failed connect() return the same code, so the log line is
                // the only place that shows which case occurred.
                return COMMON_ERR.CONNECT_FAIL;
            }

            // Each of the five whitelisted types has a case. There is no default branch, so
            // _reader stays null only if a type passes the whitelist without having a case.
            switch (deviceType)
            {
                case DeviceType.AT188N:
                    // AT188N and ATD100 each have their own reader class. Both use ATransportVcp
                    // with the caller's address and the fixed READER_NAME.
                    this._reader = new AT188Reader(new ATransportVcp(deviceType, READER_NAME, address));
                    break;

                case DeviceType.ATD100:
                    this._reader = new ATD100Reader(new ATransportVcp(deviceType, READER_NAME, address));
                    break;

                case DeviceType.AT388:
                    if (connectType == ConnectType.Wifi)
                    {
                        // WiFi connects to the given address on DEFAULT_WIFI_PORT; every other
                        // case uses the serial transport with the address as given.
                        this._reader = new AT388Reader(new ATransportNetwork(deviceType, READER_NAME, address, DEFAULT_WIFI_PORT, true));
                    }
                    else
                    {
                        this._reader = new AT388Reader(new ATransportVcp(deviceType, READER_NAME, address));
                    }
                    break;

                // AT288 and AT388N are driven by the AT388 reader class over serial.
                case DeviceType.AT288:
                case DeviceType.AT388N:
                    // Both types get an AT388Reader, which means the same reader class handles
                    // three of the five supported devices.
                    this._reader = new AT388Reader(new ATransportVcp(deviceType, READER_NAME, address));
                    break;
            }

            // With the current whitelist every case assigns a reader. This branch returns UNKNOWN
            // only if the whitelist and the switch ever list different types.
            if (this._reader == null)
            {
                Trace.WriteLine("Connect, _reader is null.");
                return COMMON_ERR.UNKNOWN;
            }

            // The listener is added before connect() so that the CONNECTED callback, which
            // attaches the module listeners, reaches this instance.
            this._reader.addListener(this);

            // ConnectReader has no try block, so an exception thrown by a reader constructor, by
            // addListener or by connect() reaches the caller as it was thrown, unlike the wrapped
            // properties.
            if (!this._reader.connect())
            {
                return COMMON_ERR.CONNECT_FAIL;
            }

            // At this point only the request has succeeded. The connection outcome reaches the
            // application through SystemConnectionStateHandler once the library reports it.
            return COMMON_ERR.SUCCESS;
        }

        /// <summary>
        /// Runs the connect on a thread-pool thread. portName is passed through as the address, so
        /// a WiFi address is accepted here too.
        /// </summary>
        public async Task<ResultCode> ConnectReaderAsync(DeviceType deviceType, ConnectType connectType, string portName)
        {
            // Task.Run moves the checks, the reader creation and connect() to a thread-pool
            // thread. The ResultCode comes back unchanged.
            return await Task.Run<ResultCode>(() => this.ConnectReader(deviceType, connectType, portName));
        }

        /// <summary>
        /// Only starts the disconnect; removing listeners, destroying the reader and clearing
        /// _reader all happen in onReaderStateChanged. Does nothing unless the cached state is
        /// CONNECTED.
        /// </summary>
        public void DisconnectReader()
        {
            if (this._reader == null || this._connectState != ConnectState.Connected)
            {
                Trace.WriteLine(String.Format("Connect, Could not disconnect. {0} - {1}", this._reader, this._connectState));
                return;
            }

            // Issues the library call only. The cached state stays Connected, and Connected keeps
            // returning true, until the DISCONNECTED callback runs.
            this._reader.disconnect();
        }

        /// <summary>
        /// Being async void, this method cannot be awaited. Completion is observed through the
        /// DISCONNECTED call to SystemConnectionStateHandler.
        /// </summary>
        public async void DisconnectReaderAsync()
        {
            await Task.Run(() => this.DisconnectReader());
        }

        public ResultCode Reset()
        {
            try
            {
                // Returns the library's result code as given. Unlike the WaitResponse methods, it
                // does not check first that the reader is idle.
                return this._reader.reset();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, Reset, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public ResultCode Default()
        {
            try
            {
                // Calls defaultParameter on the reader and returns its code unchanged. A missing
                // reader surfaces as UNKNOWN.
                return this._reader.defaultParameter();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, Default, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public ResultCode LoadStoredData()
        {
            try
            {
                // Returns the library's code for the request. How the loaded tags are then
                // delivered is up to the library.
                return this._reader.loadStoredData();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, LoadStoredData, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public ResultCode RemoveAllStoredData()
        {
            try
            {
                // Returns the library's code for clearing the store. CountOfStoredData reads the
                // count live, so it reflects the change on its next access.
                return this._reader.removeAllStoreadData();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, RemoveAllStoredData, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }
        #endregion

        // RFID UHF
        #region RFID UHF
        public bool IsAvailableRfidUhf
        {
            get
            {
                try
                {
                    // There is no explicit null check here, so with no reader this property throws
                    // UNKNOWN rather than returning false.
                    return (this._reader.getRfidUhf() != null);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, IsAvailableRfidUhf Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public bool IsAvailableRfidHf
        {
            get
            {
                try
                {
                    // The HF module is exposed only as this presence check. No other member of the
                    // class uses getRfidHf.
                    return (this._reader.getRfidHf() != null);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, IsAvailableRfidHf Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// UHF members check the reader and the module first and throw NOT_AVAILABLE. After that,
        /// errors map the same way as in the device properties.
        /// </summary>
        public string RfidUhfVersion
        {
            get
            {
                // This check is outside the try block, so the NOT_AVAILABLE exception reaches the
                // caller directly and is not caught and re-wrapped below.
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // getRfidUhf() is called again for the actual read. The module reference is
                    // not kept between the check and the call.
                    return this._reader.getRfidUhf().getVersion();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, RfidUhfVersion Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int Power
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Power changes reported by the module arrive separately, through
                    // onRfidUhfPowerGainChanged, and are forwarded to
                    // RfidUhfPowerGainChangeHandler.
                    return this._reader.getRfidUhf().getPower();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, Power Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Passed through without a range check. PowerRange can be read first to see
                    // what the module reports as its range.
                    this._reader.getRfidUhf().setPower(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, Power Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public bool EnableContinuousMode
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Read from the module on every access, and nothing is cached here.
                    return this._reader.getRfidUhf().getContinuousMode();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableContinuousMode Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded to the module. No other member of this class reads this setting.
                    this._reader.getRfidUhf().setContinuousMode(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableContinuousMode Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public string AccessPassword
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Returns the module's stored access password string. The password arguments
                    // of the access commands below are passed separately and do not read this
                    // value.
                    return this._reader.getRfidUhf().getAccessPassword();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, AccessPassword Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Passed unchanged. Any checks on the format or length of the string are left
                    // to the library.
                    this._reader.getRfidUhf().setAccessPassword(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, AccessPassword Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public GlobalBandType GlobalBand
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Read-only. The band is reported by the module and cannot be set through this
                    // class.
                    return this._reader.getRfidUhf().getGlobalBand();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, GlobalBand Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public bool EnableReportRssi
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Controls only whether the module reports RSSI. The tag callbacks read RSSI
                    // from the parameters object whenever one is present, and leave it at 0 when
                    // parameters is null.
                    return this._reader.getRfidUhf().getReportRssi();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableReportRssi Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded to the module without any change on this side.
                    this._reader.getRfidUhf().setReportRssi(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableReportRssi Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int OperationTime
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // An integer from the module, passed through with no unit conversion.
                    return this._reader.getRfidUhf().getOperationTime();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, OperationTime Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchecked. A rejected value comes back as the library's code.
                    this._reader.getRfidUhf().setOperationTime(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, OperationTime Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int InventoryTime
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // An integer from the module, independent of OperationTime and IdleTime in
                    // this class.
                    return this._reader.getRfidUhf().getInventoryTime();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, InventoryTime Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchecked, like the other timing values.
                    this._reader.getRfidUhf().setInventoryTime(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, InventoryTime Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int IdleTime
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Read from the module as an integer.
                    return this._reader.getRfidUhf().getIdleTime();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, IdleTime Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchecked. This class does not relate the three timing values to
                    // each other.
                    this._reader.getRfidUhf().setIdleTime(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, IdleTime Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Reads and writes the module's report mode.
        /// </summary>
        public bool EnableFilterMode
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // The property name and the library call name differ, so searches for either
                    // name should include the other.
                    return this._reader.getRfidUhf().getReportMode();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableFilterMode Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded as a boolean to setReportMode. The log text uses the property
                    // name.
                    this._reader.getRfidUhf().setReportMode(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, EnableFilterMode Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public AlgorithmType AlgorithmType
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // The algorithm type comes from the module with no mapping.
                    return this._reader.getRfidUhf().getAlgorithmType();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, AlgorithmType Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchanged. The Q values below are separate settings and are not
                    // adjusted here.
                    this._reader.getRfidUhf().setAlgorithmType(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, AlgorithmType Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int StartQ
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Read from the module. This class does not compare it with MinQ or MaxQ.
                    return this._reader.getRfidUhf().getStartQ();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, StartQ Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Set independently of MinQ and MaxQ. Any consistency among the three is
                    // decided by the library.
                    this._reader.getRfidUhf().setStartQ(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, StartQ Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int MinQ
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Read from the module as an integer.
                    return this._reader.getRfidUhf().getMinQ();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, MinQ Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchanged. Changing MinQ does not touch StartQ or MaxQ.
                    this._reader.getRfidUhf().setMinQ(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, MinQ Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int MaxQ
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Read from the module as an integer.
                    return this._reader.getRfidUhf().getMaxQ();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, MaxQ Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchanged, like the other Q settings.
                    this._reader.getRfidUhf().setMaxQ(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, MaxQ Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public PowerRange PowerRange
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Read-only. It is returned as the library's PowerRange object.
                    return this._reader.getRfidUhf().getPowerRange();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, PowerRange Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Maps to the module's select flag.
        /// </summary>
        public SelectFlag QuerySL
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // The log text uses the library's name, SelectFlag, rather than the property
                    // name QuerySL.
                    return this._reader.getRfidUhf().getSelectFlag();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, SelectFlag Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // The setter logs under the same library name as the getter.
                    this._reader.getRfidUhf().setSelectFlag(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, SelectFlag Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Maps to the module's session flag.
        /// </summary>
        public SessionFlag QueryTarget
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // The log text names the library's SessionFlag, not QueryTarget.
                    return this._reader.getRfidUhf().getSessionFlag();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, SessionFlag Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchanged to setSessionFlag.
                    this._reader.getRfidUhf().setSessionFlag(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, SessionFlag Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Maps to the module's session target.
        /// </summary>
        public SessionTarget QuerySession
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // The log text names the library's SessionTarget, not QuerySession.
                    return this._reader.getRfidUhf().getSessionTarget();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, SessionTarget Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchanged to setSessionTarget.
                    this._reader.getRfidUhf().setSessionTarget(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, SessionTarget Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int CurrentLinkProfile
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // An integer profile number from the module. Its meaning is defined by the
                    // library.
                    return this._reader.getRfidUhf().getCurrentLinkProfile();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, CurrentLinkProfile Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchecked. DefaultLinkProfile is a separate setting and is left
                    // unchanged.
                    this._reader.getRfidUhf().setCurrentLinkProfile(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, CurrentLinkProfile Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int DefaultLinkProfile
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Read from the module separately from CurrentLinkProfile.
                    return this._reader.getRfidUhf().getDefaultLinkProfile();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, DefaultLinkProfile Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchecked, without touching CurrentLinkProfile.
                    this._reader.getRfidUhf().setDefaultLinkProfile(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, DefaultLinkProfile Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public int CWDelay
        {
            get
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // The property is spelled CWDelay here, and the library calls are getCwDelay
                    // and setCwDelay.
                    return this._reader.getRfidUhf().getCwDelay();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, CWDelay Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
            set
            {
                if (this._reader == null || this._reader.getRfidUhf() == null)
                {
                    throw new ATException(COMMON_ERR.NOT_AVAILABLE);
                }

                try
                {
                    // Forwarded unchanged as an integer.
                    this._reader.getRfidUhf().setCwDelay(value);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, CWDelay Set, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Signalled by onReaderActionChanged when the action changes to ReadMemory6c,
        /// WriteMemory6c, Lock, PermaLock or Kill, whether or not a wait is running.
        /// </summary>
        private AutoResetEvent _evtAccessResponse;
        /// <summary>
        /// Signalled by onRfidUhfAccessResult for every access result, but only while
        /// _isWaitResponse is true.
        /// </summary>
        private AutoResetEvent _evtAccessResult;
        /// <summary>
        /// Signalled only for ReadMemory6c results, and only while a wait is running.
        /// </summary>
        private AutoResetEvent _evtAccessData;
        /// <summary>
        /// Signalled each time the action changes to Stop, with or without a wait.
        /// </summary>
        private AutoResetEvent _evtStopResponse;
        /// <summary>
        /// The two arrays are built once in the constructor. WaitAll on either one returns true
        /// only when all three of its events are signalled. The order of the events in an array
        /// does not matter to the wait.
        /// </summary>
        private WaitHandle[] _waitHandleForRead;
        private WaitHandle[] _waitHandleForAccess;

        /// <summary>
        /// While this is true, action changes are not passed to the action handler. Access results
        /// fill the shared wait result instead of reaching the access result handler, and
        /// StopUhfOperation returns BUSY. It is set by ReadyForEventSignals and cleared by
        /// ResetAllEvents, at the end of a successful wait, or by the IDLE that follows a timeout.
        /// </summary>
        private bool _isWaitResponse = false;
        /// <summary>
        /// Set when a wait times out and cleared by the next IDLE. While it is set, action changes
        /// are not forwarded to the action handler.
        /// </summary>
        private bool _isAbortByManual = false;

        private string _readData = String.Empty;
        /// <summary>
        /// One instance is shared by every wait call and returned by reference. A result held by a
        /// caller is therefore reset by the next wait call, including one rejected as BUSY or
        /// NOT_SUPPORT.
        /// </summary>
        private WaitResponseResult _waitResponseResult = new WaitResponseResult();
        /// <summary>
        /// Written by Inventory6C, ReadMemory6C and ReadMemory6CWaitResponse, and read by both UHF
        /// callbacks when they run. Defaults to Hex.
        /// </summary>
        private DataFormat _dataType = DataFormat.Hex;

        /// <summary>
        /// Rejects a wait call when the reader is not IDLE and stores BUSY in the shared result.
        /// With no reader, ActionState reports IDLE, so this check passes and the following command
        /// returns NOT_AVAILABLE.
        /// </summary>
        private bool VerifyActionState()
        {
            // Goes through the ActionState property, so a library failure here reaches the
            // WaitResponse caller as an ATException before any wait state is prepared.
            if (this.ActionState != ActionState.Stop)
            {
                // ResetResult runs first, so the returned object carries BUSY and nothing from the
                // previous call's outcome.
                _waitResponseResult.ResetResult();
                _waitResponseResult.SetResultCode(COMMON_ERR.BUSY);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Precondition: _reader is not null, which every caller checks first. Returns true at once
        /// when the reader is already IDLE. Otherwise it stops the UHF module if there is one, else
        /// the barcode module, then polls every 10 ms for up to 3000 ms. Returns false if the
        /// reader is still not IDLE, and callers turn that into BUSY.
        /// </summary>
        private bool SetStopState()
        {
            int tickCount = 0;
            bool ret = false;
            
            // Calls the library directly and runs outside the callers' try blocks. An exception
            // from getAction, stop or the polling loop therefore reaches the caller as thrown,
            // without being wrapped.
            if(this._reader.getAction() == ActionState.Stop)
            {
                ret = true;

                return ret;
            }

            // A reader with a UHF module has only that module stopped. The barcode module is
            // stopped only when the reader has no UHF module.
            if(this._reader.getRfidUhf() != null)
            {
                this._reader.getRfidUhf()?.stop();
            }
            else
            {
                this._reader.getBarcode()?.stop();
            }

            // The 3000 ms window starts after stop() has been issued, so the time the stop call
            // itself takes is not counted.
            tickCount = Environment.TickCount;

            // The difference of two TickCount values stays correct across the counter's wrap,
            // because the int subtraction wraps as well.
            while(Environment.TickCount - tickCount < 3000)
            {
                // For example, if the reader reaches Stop after about 40 ms, the loop sleeps
                // roughly four times and returns true. If it never does, about 300 polls run,
                // fewer when Sleep overshoots, and ret stays false.
                if(this._reader.getAction() != ActionState.Stop)
                {
                    Thread.Sleep(10);
                }
                else
                {
                    ret = true;

                    break;
                }
            }   

            return ret;
        }

        /// <summary>
        /// AutoResetEvents keep a signal until a wait consumes it. Inventories and unwaited access
        /// calls set them too, so stale signals have to be cleared before a wait starts.
        /// </summary>
        private void ResetAllEvents()
        {
            // Cleared first, so a UHF result arriving while the events below are being reset
            // already goes to the handlers.
            this._isWaitResponse = false;
            // Reset only unsignals the event. It does not release a thread that is already waiting
            // on it.
            this._evtAccessResponse.Reset();
            this._evtAccessResult.Reset();
            this._evtAccessData.Reset();
            this._evtStopResponse.Reset();
        }

        /// <summary>
        /// These four wrappers each signal one event, so each callback shows in its code which wait
        /// handle it completes.
        /// </summary>
        private void SetAccessResponseEvent()
        {
            this._evtAccessResponse.Set();
        }

        private void SetAccessResultEvent()
        {
            this._evtAccessResult.Set();
        }

        private void SetAccessDataEvent()
        {
            this._evtAccessData.Set();
        }

        private void SetStopResponseEvent()
        {
            this._evtStopResponse.Set();
        }

        /// <summary>
        /// Order matters here. ResetAllEvents clears _isWaitResponse, so the flag has to be raised
        /// after it. Resetting first drops signals left over from earlier actions, which would
        /// otherwise let WaitAll return before the new command reports. The shared result is
        /// cleared so the previous caller's values do not carry over.
        /// </summary>
        private void ReadyForEventSignals()
        {
            this.ResetAllEvents();
            this._isWaitResponse = true;
            this._waitResponseResult.ResetResult();
        }

        /// <summary>
        /// Waits until all three handles are signalled: the change to a read action, the data event
        /// from the access result, and the return to IDLE. If any one is still missing when
        /// msTimeout expires, the code already stored by the access result is replaced with TIMEOUT
        /// and the module is told to stop.
        /// </summary>
        private void WaitForReadEventSignals(int msTimeout)
        {
            // Calling WaitAll on an STA thread throws NotSupportedException, which is not caught
            // here. The Async variants run on pool threads. On timeout, WaitAll consumes none of
            // the signals that did arrive, so they stay set until the next ResetAllEvents.
            if(WaitHandle.WaitAll(this._waitHandleForRead, msTimeout) == false)
            {
                // The flag is raised before stop() so that the IDLE this stop produces is
                // recognised in onReaderActionChanged. That IDLE is then not forwarded to the
                // action handler, and it clears both wait flags.
                this._isAbortByManual = true;
                this._reader?.getRfidUhf()?.stop();
                // Only the code is replaced. Any EPC, data or signal values that an access result
                // already stored stay in the shared result.
                this._waitResponseResult.SetResultCode(COMMON_ERR.TIMEOUT);
            }
            else
            {
                // The flag is cleared here only on success. After a timeout it stays set until the
                // Stop produced by the stop() call arrives in onReaderActionChanged.
                this._isWaitResponse = false;
            }
        }

        /// <summary>
        /// Same as the read wait, but the middle handle is the access result event. Every access
        /// result sets that event, while the data event follows only READ_6C results.
        /// </summary>
        private void WaitForAccessEventSignals(int msTimeout)
        {
            if(WaitHandle.WaitAll(this._waitHandleForAccess, msTimeout) == false)
            {
                this._isAbortByManual = true;
                // The stop goes to the UHF module for any waited access, whether it is a write,
                // lock, permalock or kill.
                this._reader?.getRfidUhf()?.stop();
                this._waitResponseResult.SetResultCode(COMMON_ERR.TIMEOUT);
            }
            else
            {
                // Same as the read wait: a successful wait lowers the flag so that later results
                // reach the handlers again.
                this._isWaitResponse = false;
            }
        }

        /// <summary>
        /// Turns each pair of hex digits into one character and drops NUL characters, so zero
        /// padding disappears: "41420000" gives "AB". Odd length throws STRING_CONVERT_FAIL before
        /// any parsing, and empty input gives an empty string. Each pair is 0 to 255, so only the
        /// first 256 character codes can come out.
        /// </summary>
        private string ConvertHexToChar(string value)
        {
            String ret = String.Empty;
            char character = '\0';
            int size = 0;

            // The length check is outside the try block, so this exception is thrown as it is and
            // is not logged or re-wrapped by the catch below.
            if (value.Length % 2 > 0)
            {
                throw new ATException(DRADERIO_ERR.STRING_CONVERT_FAIL);
            }

            // For example, "414200" has length 6, which gives 3 pairs: 41, 42 and 00.
            size = value.Length / 2;

            try
            {
                for (int i = 0; i < size; i++)
                {
                    // Each pair is parsed in hex as a 16-bit integer, so "4A" gives 74, which
                    // becomes 'J'. A non-hex pair throws FormatException, which the catch below
                    // turns into STRING_CONVERT_FAIL.
                    character = Convert.ToChar(Int16.Parse(value.Substring(i * 2, 2), NumberStyles.HexNumber));

                    if (!character.Equals('\0'))
                    {
                        // NUL characters are skipped wherever they occur, not only at the end, so
                        // "410042" gives "AB".
                        ret += character.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, ConvertHexToChar, " + e.Message);
                // Any parse or conversion failure ends up as the same STRING_CONVERT_FAIL code
                // that the length check uses.
                throw new ATException(DRADERIO_ERR.STRING_CONVERT_FAIL);
            }

            return ret;
        }

        /// <summary>
        /// Writes each character as two upper-case hex digits, so "AB" gives "4142". The output is
        /// always twice the input length. A character above 255 fails Convert.ToByte and surfaces
        /// as STRING_CONVERT_FAIL.
        /// </summary>
        private string ConvertCharToHex(string value)
        {
            String ret = String.Empty;

            try
            {
                // An empty input skips the loop and returns an empty string.
                foreach (char character in value)
                {
                    // Convert.ToByte throws OverflowException for a character above 255, and the
                    // catch below turns it into STRING_CONVERT_FAIL. For example, 'z' is 122,
                    // which is written as "7A".
                    ret += String.Format("{0:X2}", Convert.ToByte(character));
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, ConvertCharToHex, " + e.Message);
                throw new ATException(DRADERIO_ERR.STRING_CONVERT_FAIL);
            }

            return ret;

        }

        /// <summary>
        /// Returns BUSY while _isWaitResponse is set, so it cannot stop a waited operation; a
        /// timed-out wait stops the module by itself.
        /// </summary>
        public ResultCode StopUhfOperation()
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            if (this._isWaitResponse == true)
            {
                return COMMON_ERR.BUSY;
            }

            try
            {
                // Returns the library's code for the stop request. Because no wait is active at
                // this point, the Stop that follows reaches the action handler.
                return this._reader.getRfidUhf().stop();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, StopUhfOperation, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        /// <summary>
        /// The format is kept in _dataType and applies to every tag reported by onRfidUhfReadTag
        /// until it changes again. ResetAllEvents clears _isWaitResponse, so inventory results and
        /// action changes reach the handlers even if an earlier wait left that flag set.
        /// </summary>
        public ResultCode Inventory6C(DataFormat dataType = DataFormat.Hex)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                // Set before the command, so tags that are reported at once are already converted
                // in the requested format.
                this._dataType = dataType;
                this.ResetAllEvents();

                // The returned code is the library's answer to the start request. Tags come later,
                // one at a time, through onRfidUhfReadTag.
                return this._reader.getRfidUhf().inventory6c();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, Inventory6C, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        /// <summary>
        /// Leaves _dataType as it is, so tags come out in the format set by the last call that
        /// changed it.
        /// </summary>
        public ResultCode Inventory6B()
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                // Clears leftover wait state and signals the same way Inventory6C does, so 6B tags
                // and action changes reach the handlers.
                this.ResetAllEvents();

                return this._reader.getRfidUhf().inventory6b();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, Inventory6B, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        /// <summary>
        /// Setting _dataType here also changes the format of later inventory tags. Without a wait,
        /// the read data reaches the access result handler unconverted.
        /// </summary>
        public ResultCode ReadMemory6C(BankType bank, int wordPtr, int wordCount, string password, DataFormat dataType = DataFormat.Hex)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                this._dataType = dataType;
                // wordPtr, wordCount and password are passed on unchecked. The outcome arrives
                // later in onRfidUhfAccessResult and goes to the access result handler unless a
                // wait is running.
                return this._reader.getRfidUhf().readMemory6c(bank, wordPtr, wordCount, password);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, ReadMemory6C, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        /// <summary>
        /// 6B access answers NOT_SUPPORT, but NOT_AVAILABLE takes precedence when there is no UHF
        /// module.
        /// </summary>
        public ResultCode ReadMemory6B(int offset, int length, string password)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            return COMMON_ERR.NOT_SUPPORT;
        }

        public ResultCode WriteMemory6C(BankType bank, int wordPtr, string data, string password, DataFormat dataFormat = DataFormat.Hex)
        {
            string writeData = String.Empty;
            
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                // In Char mode each character becomes two hex digits, so "AB" is sent as "4142".
                writeData = dataFormat == DataFormat.Char ? this.ConvertCharToHex(data) : data;
                // In Hex mode the data is sent exactly as given, and the library judges whether it
                // is valid. A failed Char conversion throws ATException, which the first catch
                // re-raises with the same code.
                return this._reader.getRfidUhf().writeMemory6c(bank, wordPtr, writeData, password);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, WriteMemory6C, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public ResultCode WriteMemory6B(int offset, string data, string password)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            return COMMON_ERR.NOT_SUPPORT;
        }

        public ResultCode Lock6C(Lock6cParam param, string password)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                // param is handed to the library unchanged. The result arrives later through
                // onRfidUhfAccessResult.
                return this._reader.getRfidUhf().lock6c(param, password);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, Lock6C, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public ResultCode Permalock6C(PermaLock6cParam param, string password)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                // Like Lock6C, the call returns the library's code for the request, and the result
                // arrives later through the access result callback.
                return this._reader.getRfidUhf().permaLock6c(param, password);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, Permalock6C, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public ResultCode Lock6B(string password)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            // The password is not used. Only the availability check runs before NOT_SUPPORT is
            // returned.
            return COMMON_ERR.NOT_SUPPORT;
        }

        public ResultCode Kill6C(string password)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                // The password goes to the library as given. The result arrives later through the
                // access result callback.
                return this._reader.getRfidUhf().kill6c(password);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, Kill6C, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        /// <summary>
        /// Blocks the calling thread until the read's action change, its data and the return to
        /// IDLE have all arrived, or msTimeout milliseconds pass. The shared result then holds one
        /// of these: BUSY when the reader was not IDLE, the refusal code from ReadMemory6C,
        /// TIMEOUT, or the code and EPC of the access result. RSSI, phase, frequency and data are
        /// filled only on SUCCESS.
        /// </summary>
        public WaitResponseResult ReadMemory6CWaitResponse(BankType bank, int wordPtr, int wordCount, string password, int msTimeout = 3000, DataFormat dataType = DataFormat.Hex)
        {
            // ret starts as SUCCESS but is always overwritten by the command's return value before
            // it is read.
            ResultCode ret = COMMON_ERR.SUCCESS;

            if(!this.VerifyActionState())
            {
                // The shared object already holds BUSY from VerifyActionState, and no command has
                // been sent.
                return this._waitResponseResult;
            }

            // The wait state is prepared before the command is sent. An access result that arrives
            // before the command call returns is then already captured and signalled.
            this.ReadyForEventSignals();
            // Set before the command so the access result converts its data in the format this
            // call asked for. Tag reports from later inventories use the same field.
            this._dataType = dataType;
            // If ReadMemory6C throws, the exception leaves this method with _isWaitResponse still
            // true. The next ResetAllEvents, called by a later wait or inventory, clears it.
            ret = this.ReadMemory6C(bank, wordPtr, wordCount, password, dataType);

            // A command the module refuses is not waited on; its code becomes the result.
            if(ret == COMMON_ERR.SUCCESS)
            {
                // Blocks for at most msTimeout ms. For example, with msTimeout 500 and a tag that
                // answers after 200 ms, all three signals arrive and the wait ends at about that
                // point instead of running the full 500 ms.
                this.WaitForReadEventSignals(msTimeout);
            }
            else
            {
                this._waitResponseResult.SetResultCode(ret);
            }

            return this._waitResponseResult;
        }

        /// <summary>
        /// Runs the blocking wait on a thread-pool thread. Concurrent calls share one result object
        /// and one set of events.
        /// </summary>
        public async Task<WaitResponseResult> ReadMemory6CWaitResponseAsync(BankType bank, int wordPtr, int wordCount, string password, int msTimeout = 3000, DataFormat dataType = DataFormat.Hex)
        {
            // The blocking wait runs on a pool thread, so WaitAll's STA restriction does not
            // apply. The await resumes on the caller's context.
            return await Task.Run<WaitResponseResult>(() => this.ReadMemory6CWaitResponse(bank, wordPtr, wordCount, password, msTimeout, dataType));
        }

        /// <summary>
        /// Overwrites the shared result with NOT_SUPPORT without touching the reader.
        /// </summary>
        public WaitResponseResult ReadMemory6BWaitResponse(int offset, int length, string password)
        {
            this._waitResponseResult.ResetResult();
            this._waitResponseResult.SetResultCode(COMMON_ERR.NOT_SUPPORT);

            return this._waitResponseResult;
        }

        /// <summary>
        /// Same pattern as the read wait, but it completes on the access result event, since a
        /// write reports no data. With dataFormat Char, the string is converted to hex digits
        /// before sending.
        /// </summary>
        public WaitResponseResult WriteMemory6CWaitResponse(BankType bank, int wordPtr, string data, string password, int msTimeout = 3000, DataFormat dataFormat = DataFormat.Hex)
        {
            ResultCode ret = COMMON_ERR.SUCCESS;

            if(!this.VerifyActionState())
            {
                return this._waitResponseResult;
            }

            this.ReadyForEventSignals();
            // The Char conversion happens inside WriteMemory6C after ReadyForEventSignals, so a
            // conversion failure throws while the wait flag is already raised.
            ret = this.WriteMemory6C(bank, wordPtr, data, password, dataFormat);

            if(ret == COMMON_ERR.SUCCESS)
            {
                // The access wait completes without the data event, which a write result never
                // sets.
                this.WaitForAccessEventSignals(msTimeout);
            }
            else
            {
                this._waitResponseResult.SetResultCode(ret);
            }

            return this._waitResponseResult;
        }

        public async Task<WaitResponseResult> WriteMemory6CWaitResponseAsync(BankType bank, int wordPtr, string data, string password, int msTimeout = 3000, DataFormat dataFormat = DataFormat.Hex)
        {
            // Runs the blocking write wait on a pool thread and returns the same shared result
            // object.
            return await Task.Run<WaitResponseResult>(() => this.WriteMemory6CWaitResponse(bank, wordPtr, data, password, msTimeout, dataFormat));
        }

        public WaitResponseResult WriteMemory6BWaitResponse(int offset, int length, string password)
        {
            // offset, length and password are not used. The only effect is to reset the shared
            // result and set NOT_SUPPORT.
            this._waitResponseResult.ResetResult();
            this._waitResponseResult.SetResultCode(COMMON_ERR.NOT_SUPPORT);

            return this._waitResponseResult;
        }

        /// <summary>
        /// Completes on the access result event like the write wait. Only one wait can use the
        /// shared events and result at a time.
        /// </summary>
        public WaitResponseResult Lock6CWaitResponse(Lock6cParam param, string password, int msTimeout = 3000)
        {
            ResultCode ret = COMMON_ERR.SUCCESS;

            if(!this.VerifyActionState())
            {
                return this._waitResponseResult;
            }

            this.ReadyForEventSignals();
            // Lock6C returns NOT_AVAILABLE itself when the module is missing, and that code then
            // becomes the result without a wait.
            ret = this.Lock6C(param, password);

            if(ret == COMMON_ERR.SUCCESS)
            {
                // The wait completes on the access response, the access result and the Stop, in
                // any order.
                this.WaitForAccessEventSignals(msTimeout);
            }
            else
            {
                this._waitResponseResult.SetResultCode(ret);
            }

            return this._waitResponseResult;
        }

        public async Task<WaitResponseResult> Lock6CWaitResponseAsync(Lock6cParam param, string password, int msTimeout = 3000)
        {
            // Runs the blocking lock wait on a pool thread.
            return await Task.Run<WaitResponseResult>(() => this.Lock6CWaitResponse(param, password, msTimeout));
        }

        /// <summary>
        /// Completes on the access result event like the other access waits and keeps the same BUSY
        /// and refusal rules.
        /// </summary>
        public WaitResponseResult Permalock6CWaitResponse(PermaLock6cParam param, string password, int msTimeout = 3000)
        {
            ResultCode ret = COMMON_ERR.SUCCESS;

            if(!this.VerifyActionState())
            {
                return this._waitResponseResult;
            }

            this.ReadyForEventSignals();
            // As with the other waits, a refused request skips the wait and its code becomes the
            // stored result.
            ret = this.Permalock6C(param, password);

            if(ret == COMMON_ERR.SUCCESS)
            {
                // Completes on the same three events as the lock wait.
                this.WaitForAccessEventSignals(msTimeout);
            }
            else
            {
                this._waitResponseResult.SetResultCode(ret);
            }

            return this._waitResponseResult;
        }

        public async Task<WaitResponseResult> Permalock6CWaitResponseAsync(PermaLock6cParam param, string password, int msTimeout = 3000)
        {
            // Runs the blocking permalock wait on a pool thread.
            return await Task.Run<WaitResponseResult>(() => this.Permalock6CWaitResponse(param, password, msTimeout));
        }

        /// <summary>
        /// Completes on the access result event. On TIMEOUT the module has been told to stop, and
        /// the stored code is TIMEOUT regardless of what the tag did.
        /// </summary>
        public WaitResponseResult Kill6CWaitResponse(string password, int msTimeout = 3000)
        {
            ResultCode ret = COMMON_ERR.SUCCESS;
            
            if(!this.VerifyActionState())
            {
                return this._waitResponseResult;
            }

            this.ReadyForEventSignals();
            // The password goes to Kill6C unchanged. A refused request is stored as the result
            // without a wait.
            ret = this.Kill6C(password);

            if(ret == COMMON_ERR.SUCCESS)
            {
                // On success the result holds the code and EPC from the access result, and on
                // SUCCESS also its signal values.
                this.WaitForAccessEventSignals(msTimeout);
            }
            else
            {
                this._waitResponseResult.SetResultCode(ret);
            }

            return this._waitResponseResult;
        }

        public async Task<WaitResponseResult> Kill6CWaitResponseAsync(string password, int msTimeout = 3000)
        {
            // Runs the blocking kill wait on a pool thread.
            return await Task.Run<WaitResponseResult>(() => this.Kill6CWaitResponse(password, msTimeout));
        }

        /// <summary>
        /// Every select mask getter and setter first stops any running UHF operation, inventories
        /// included. It throws BUSY if the reader is not IDLE within 3 seconds. index is passed to
        /// the library unchecked.
        /// </summary>
        public bool GetSelectMask6cEnabled(int index)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            // This can end an inventory the application started. The Stop that follows reaches the
            // action handler whenever no wait is active.
            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cEnabled, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Each single-field getter repeats the stop step. GetSelectMask6c returns all the
                // fields of one mask after a single stop.
                return this._reader.getRfidUhf().getSelectMask6cEnabled(index);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cEnabled, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void SetSelectMask6cEnabled(int index, bool enabled)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            // The stop happens before the library call, so a setter that then fails still leaves
            // the running operation stopped.
            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cEnabled, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // The enabled flag goes to the library with the index unchanged.
                this._reader.getRfidUhf().setSelectMask6cEnabled(index, enabled);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cEnabled, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public Mask6cTarget GetSelectMask6cTarget(int index)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            // SetStopState runs outside the try block, so an exception from it reaches the caller
            // without being re-wrapped.
            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cTarget, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Returns the library's Mask6cTarget value for this index.
                return this._reader.getRfidUhf().getSelectMask6cTarget(index);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cTarget, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void SetSelectMask6cTarget(int index, Mask6cTarget target)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            // Fails with BUSY if the reader has not reached Stop within the 3000 ms polling
            // window.
            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cTarget, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Forwards the target for this index. The other fields of the mask are left
                // unchanged.
                this._reader.getRfidUhf().setSelectMask6cTarget(index, target);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cTarget, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public Mask6cAction GetSelectMask6cAction(int index)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cAction, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Returns the library's Mask6cAction value for this index.
                return this._reader.getRfidUhf().getSelectMask6cAction(index);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cAction, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void SetSelectMask6cAction(int index, Mask6cAction action)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cAction, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Forwards the action for this index. The other fields of the mask are left
                // unchanged.
                this._reader.getRfidUhf().setSelectMask6cAction(index, action);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cAction, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public BankType GetSelectMask6cBank(int index)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cBank, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Returns the bank that the mask at this index refers to.
                return this._reader.getRfidUhf().getSelectMask6cBank(index);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cBank, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void SetSelectMask6cBank(int index, BankType bank)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cBank, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Forwards the bank for this index unchanged.
                this._reader.getRfidUhf().setSelectMask6cBank(index, bank);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cBank, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public int GetSelectMask6cOffset(int index)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cOffset, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Returns the offset as an integer. Its unit is defined by the library.
                return this._reader.getRfidUhf().getSelectMask6cOffset(index);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cOffset, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void SetSelectMask6cOffset(int index, int offset)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cOffset, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // The offset is passed unchecked. The library decides whether it fits the bank.
                this._reader.getRfidUhf().setSelectMask6cOffset(index, offset);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cOffset, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public Mask6cPattern GetSelectMask6cPattern(int index)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cPattern, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Returns the library's Mask6cPattern object for this index.
                return this._reader.getRfidUhf().getSelectMask6cPattern(index);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6cPattern, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void SetSelectMask6cPattern(int index, Mask6cPattern pattern)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cPattern, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // The pattern object is handed to the library without being copied or checked
                // here.
                this._reader.getRfidUhf().setSelectMask6cPattern(index, pattern);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6cPattern, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        /// <summary>
        /// Sets every field of one mask in one call, after the same stop step as the single-field
        /// setters.
        /// </summary>
        public void SetSelectMask6c(int index, SelectMask6cParam param)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6c, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Forwards the whole parameter object in a single call, instead of the separate
                // stop and call for each field that the single setters need.
                this._reader.getRfidUhf().setSelectMask6c(index, param);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, SetSelectMask6c, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public SelectMask6cParam GetSelectMask6c(int index)
        {
            if (this._reader == null || this._reader.getRfidUhf() == null)
            {
                throw new ATException(COMMON_ERR.NOT_AVAILABLE);
            }

            if(this.SetStopState() == false)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6c, SetStopState fail.");
                throw new ATException(COMMON_ERR.BUSY);
            }

            try
            {
                // Returns the whole mask after one stop step, which is cheaper than calling each
                // single-field getter in turn.
                return this._reader.getRfidUhf().getSelectMask6c(index);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, GetSelectMask6c, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }
        #endregion

        // BARCODE
        #region BARCODE
        public bool IsAvailableBarcode
        {
            get
            {
                try
                {
                    // There is no explicit null check here, so a missing reader surfaces as
                    // UNKNOWN rather than false.
                    return (this._reader.getBarcode() != null);
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, IsAvailableBarcode Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        /// <summary>
        /// Barcode members that throw report a missing reader or module as UNKNOWN. StartDecode and
        /// StopDecode return NOT_AVAILABLE instead.
        /// </summary>
        public string BarcodeVersion
        {
            get
            {
                if (this._reader == null || this._reader.getBarcode() == null)
                {
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }

                try
                {
                    // Queries the barcode module's own version, which is separate from
                    // SystemVersion.
                    return this._reader.getBarcode().getVersion();
                }
                catch (ATException de)
                {
                    throw new ATException(de.getCode());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("ReaderHelper, Version Get, " + e.Message);
                    throw new ATException(COMMON_ERR.UNKNOWN);
                }
            }
        }

        public ResultCode StartDecode()
        {
            if (this._reader == null || this._reader.getBarcode() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                // The returned code answers only the start request. Decoded data arrives later
                // through onBarcodeReadData.
                return this._reader.getBarcode().startDecode();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, StartDecode, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public ResultCode StopDecode()
        {
            if (this._reader == null || this._reader.getBarcode() == null)
            {
                return COMMON_ERR.NOT_AVAILABLE;
            }

            try
            {
                // The same barcode stop() that SetStopState uses when the reader has no UHF
                // module.
                return this._reader.getBarcode().stop();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, StopDecode, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void DefaultSymbols()
        {
            if (this._reader == null || this._reader.getBarcode() == null)
            {
                throw new ATException(COMMON_ERR.UNKNOWN);
            }

            try
            {
                // Restores the module's default symbology settings through a single library call.
                this._reader.getBarcode().defaultSymbol();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, DefaultSymbols, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void EnableAllSymbols(bool enable)
        {
            if (this._reader == null || this._reader.getBarcode() == null)
            {
                throw new ATException(COMMON_ERR.UNKNOWN);
            }

            try
            {
                // Passing true enables every symbology and false disables every one, in a single
                // call.
                this._reader.getBarcode().enableAllSymbol(enable);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, EnableAllSymbols, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public SymbolStateList GetSymbolState()
        {
            if (this._reader == null || this._reader.getBarcode() == null)
            {
                throw new ATException(COMMON_ERR.UNKNOWN);
            }

            try
            {
                // Returns the library's SymbolStateList. GetSymbolState and SetSymbolState
                // exchange the same list type.
                return this._reader.getBarcode().getSymbolState();
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, GetSymbolState, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }

        public void SetSymbolState(SymbolStateList list)
        {
            if (this._reader == null || this._reader.getBarcode() == null)
            {
                throw new ATException(COMMON_ERR.UNKNOWN);
            }

            try
            {
                // The list is handed to the library unchanged.
                this._reader.getBarcode().setSymbolState(list);
            }
            catch (ATException de)
            {
                throw new ATException(de.getCode());
            }
            catch (Exception e)
            {
                Trace.WriteLine("ReaderHelper, SetSymbolState, " + e.Message);
                throw new ATException(COMMON_ERR.UNKNOWN);
            }
        }
        #endregion

        #endregion

        #region EventListeners

        /// <summary>
        /// Module listeners are added only on CONNECTED, because the modules are taken from the
        /// connected reader. On DISCONNECTED every listener is removed, the reader is destroyed and
        /// the field is cleared. Clearing the field is what lets ConnectReader create a new reader.
        /// </summary>
        public void onReaderStateChanged(ATEAReader reader, ConnectState state, object objs)
        {
            // Any state other than Connected or Disconnected skips both branches and only updates
            // the cached state and notifies the handler.
            switch(state)
            {
                case ConnectState.Connected:
                    
                    // Uses the field that ConnectReader set before connect(), so it is already
                    // assigned when CONNECTED arrives.
                    if(this._reader.getRfidUhf() != null)
                    {
                        this._reader.getRfidUhf().addListener(this);
                    }

                    if(this._reader.getBarcode() != null)
                    {
                        reader.getBarcode().addListener(this);
                    }
                    
                    // Set after the module listeners are attached. The same event is also set on
                    // disconnect.
                    this._evtConnect.Set();
                    break;

                case ConnectState.Disconnected:

                    // The module listeners come off first, then the reader listener, the reverse
                    // of the order in which they were attached.
                    if (this._reader.getRfidUhf() != null)
                    {
                        this._reader.getRfidUhf().removeListener(this);
                    }

                    if (this._reader.getBarcode() != null)
                    {
                        this._reader.getBarcode().removeListener(this);
                    }

                    // Removed before destroy() so that the reader being torn down does not call
                    // back into this instance.
                    this._reader.removeListener(this);
                    this._evtConnect.Set();

                    // Listeners come off before destroy(). Setting _reader to null last is what
                    // ConnectReader checks before it allows a new connection.
                    this._reader.destroy();
                    this._reader = null;
                    break;
            }

            // The cached state changes only here, after the listeners and the reader field are
            // updated. A connection handler that runs after a disconnect therefore finds no
            // reader.
            this._connectState = state;
            // In the disconnect case, the handler runs after the reader has been destroyed and
            // _reader is null, so Connected and the module members already report that there is no
            // reader.
            this._systemConnectionStateHandler?.Invoke(this._connectState);
        }

        /// <summary>
        /// The action handler receives only changes that happen outside a wait and outside the stop
        /// that ends a timed-out wait. The events below are signalled in every case.
        /// </summary>
        public void onReaderActionChanged(ATEAReader reader, ResultCode code, ActionState action, object objs)
        {
            if (!this._isWaitResponse && !this._isAbortByManual)
            {
                // During a wait or a timeout stop, the whole access action, including its final
                // Stop, is withheld from this handler.
                this._systemActionHandler?.Invoke(code, action);
            }

            // These actions signal the access response event, which is the first handle both
            // wait sets need.
            switch (action)
            {
                case ActionState.ReadMemory6c:
                case ActionState.WriteMemory6c:
                case ActionState.Lock:
                case ActionState.PermaLock:
                case ActionState.Kill:
                    this.SetAccessResponseEvent();
                    break;
            }

            // IDLE signals the stop response event, the last handle of both wait sets. After a
            // timeout, this IDLE also ends the wait state, so later results go to the callbacks
            // again.
            if (action == ActionState.Stop)
                {
                    this.SetStopResponseEvent();

                    if (this._isAbortByManual)
                    {
                        this._isWaitResponse = false;
                        this._isAbortByManual = false;
                    }
                }
        }

        public void onReaderOperationModeChanged(ATEAReader reader, OperationMode mode, object objs)
        {
            // Forwarded as received. Nothing is cached, so TriggerMode still reads the mode from
            // the library.
            this._systemOperationModeHandler?.Invoke(mode);
        }

        public void onReaderBatteryState(ATEAReader reader, int batteryState, object objs)
        {
            // The battery value is forwarded as the library reports it, without scaling.
            this._systemBatteryStateHandler?.Invoke(batteryState);
        }

        public void onKeyEvent(ATEAReader reader, byte keyCode, byte keyState)
        {
            // keyCode and keyState are forwarded as raw bytes without decoding.
            this._systemKeyEventHandler?.Invoke(keyCode, keyState);
        }

        /// <summary>
        /// RSSI, phase and frequency stay 0 when the tag comes without parameters. Frequency also
        /// stays 0 when the library does not report it. In Char mode the EPC is converted pair by
        /// pair, and a hex string of odd length raises STRING_CONVERT_FAIL out of this callback.
        /// </summary>
        public void onRfidUhfReadTag(ATRfidUhf uhf, string tag, object parameters)
        {
            float rssi = 0;
            float phase = 0;
            float frequency = 0;

            if (parameters != null)
            {
                // The library's frequency flag picks the parameter type; only the extended type
                // carries frequency.
                if(com.draderio.lib.util.Version.IsSupportFrequency)
                {
                    var param = parameters as TagExtParamEx;
                    rssi = param.getRssi();
                    phase = param.getPhase();
                    frequency = param.getFrequency();
                }
                else
                {
                    var param = parameters as TagExtParam;
                    rssi = param.getRssi();
                    phase = param.getPhase();
                }
            }

            // _dataType is read when each tag arrives. A ReadMemory6C or read wait issued during
            // an inventory therefore changes the format of the remaining tags. For example, with
            // Char the tag "4A4B" is delivered as "JK".
            this._rfidUhfInventoryHandler?.Invoke(this._dataType == DataFormat.Hex ? tag : this.ConvertHexToChar(tag), rssi, phase, frequency);
        }

        /// <summary>
        /// While a wait is in progress, the result is stored and signalled instead of reaching the
        /// access result handler. RSSI, phase and frequency are stored only on SUCCESS, and data
        /// only for READ_6C, converted to characters when the wait asked for Char. Outside a wait,
        /// the handler receives the data exactly as reported.
        /// </summary>
        public void onRfidUhfAccessResult(ATRfidUhf uhf, ResultCode code, ActionState action, string epc, string data, object parameters)
        {
            float rssi = 0;
            float phase = 0;
            float frequency = 0;

            if (parameters != null)
            {
                if (com.draderio.lib.util.Version.IsSupportFrequency)
                {
                    var param = parameters as TagExtParamEx;
                    rssi = param.getRssi();
                    phase = param.getPhase();
                    frequency = param.getFrequency();
                }
                else
                {
                    var param = parameters as TagExtParam;
                    rssi = param.getRssi();
                    phase = param.getPhase();
                }
            }

            if(this._isWaitResponse)
            {
                // The code and EPC are stored for every result, failures included. If several
                // results arrive during one wait, the last one overwrites the earlier ones.
                this._waitResponseResult.SetResultCode(code);
                this._waitResponseResult.SetEPC(epc);

                // On any code other than SUCCESS, the signal values and data keep whatever
                // ReadyForEventSignals reset them to.
                if(code == COMMON_ERR.SUCCESS)
                {
                    this._waitResponseResult.SetRSSI(rssi);
                    this._waitResponseResult.SetPhase(phase);
                    this._waitResponseResult.SetFrequency(frequency);
                    
                    if(action == ActionState.ReadMemory6c)
                    {
                        if(this._dataType == DataFormat.Hex)
                        {
                            this._waitResponseResult.SetData(data);
                        }
                        else
                        {
                            // For example, with Char the data "4A4B" is stored as "JK". An
                            // odd-length string throws from this callback before either event is
                            // set, so the wait then ends as TIMEOUT.
                            this._waitResponseResult.SetData(this.ConvertHexToChar(data));
                        }
                    }
                }

                // Every access result sets the result event, while the data event is set only
                // after a READ_6C result. The read wait therefore needs a read result to finish.
                this.SetAccessResultEvent();

                if(action == ActionState.ReadMemory6c)
                {
                    this.SetAccessDataEvent();
                }
            }
            else
            {
                // Outside a wait, the RSSI, phase and frequency are passed to the handler for
                // failed results too, unlike the wait path, which stores them only on SUCCESS.
                this._rfidUhfAccessResultHandler?.Invoke(code, action, epc, data, rssi, phase, frequency);
            }
        }

        public void onRfidUhfPowerGainChanged(ATRfidUhf uhf, int power, object parameters)
        {
            // Only the power value is forwarded, and the parameters object is ignored.
            this._rfidUhfPowerGainChangeHandler?.Invoke(power);
        }

        public void onBarcodeReadData(ATBarcode barcode, BarcodeType type, string codeId, string data, object parameters)
        {
            // type, codeId and data are forwarded unchanged, and the parameters object is ignored.
            this._barcodeDecodeDataHandler?.Invoke(type, codeId, data);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// All events start unsignalled. The read wait uses access response, access data and stop
        /// response, while the access wait swaps data for access result.
        /// </summary>
        public ReaderEx()
        {
            // The connect event is also created unsignalled. It is not part of either wait array.
            this._evtConnect = new AutoResetEvent(false);
            this._evtAccessResponse = new AutoResetEvent(false);
            this._evtAccessResult = new AutoResetEvent(false);
            this._evtAccessData = new AutoResetEvent(false);
            this._evtStopResponse = new AutoResetEvent(false);
            this._waitHandleForRead = new WaitHandle[] { this._evtAccessResponse, this._evtAccessData, this._evtStopResponse };
            this._waitHandleForAccess = new WaitHandle[] { this._evtAccessResponse, this._evtAccessResult, this._evtStopResponse };
        }

        ~ReaderEx()
        {
            // Passes false, so the finalizer path does not touch the events. Those objects may
            // already have been finalized themselves.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Managed cleanup has already run, so the finalizer would have nothing left to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call returns at once. Only the managed path closes the access events. The reader
        /// reference is left for the Disconnected callback, which destroys and clears it. The
        /// finalizer path only marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(this._disposed)
            {
                return;
            }

            if(disposing)
            {
                // Close and Dispose release the same handle for a WaitHandle. Once the fields
                // below are null, the wait methods and the callbacks that signal these events
                // cannot be used.
                this._evtAccessResponse.Close();
                this._evtAccessResult.Close();
                this._evtAccessData.Close();
                this._evtStopResponse.Close();
                this._evtAccessResponse.Dispose();
                this._evtAccessResult.Dispose();
                this._evtAccessData.Dispose();
                this._evtStopResponse.Dispose();
                this._evtAccessResponse = null;
                this._evtAccessResult = null;
                this._evtAccessData = null;
                this._evtStopResponse = null;
            }

            // Set on both paths, so a Dispose call after finalization has started, or a second
            // Dispose, returns at the top.
            this._disposed = true;
        }

        #endregion

        #region Implements

        /// <summary>
        /// The handler properties are write-only; assigning null detaches a handler.
        /// </summary>
        public SystemKeyEventHandler SystemKeyEventHandler
        {
            // Each assignment replaces the stored delegate. Only the most recently assigned
            // delegate, including any combined multicast delegate, receives callbacks.
            set { this._systemKeyEventHandler = value; }
        }

        public SystemActionHandler SystemActionHandler
        {
            set { this._systemActionHandler = value; }
        }

        public SystemBatteryStateHandler SystemBatteryStateHandler
        {
            set { this._systemBatteryStateHandler = value; }
        }

        public SystemOperationModeHandler SystemOperationModeHandler
        {
            set { this._systemOperationModeHandler = value; }
        }

        public SystemConnectionStateHandler SystemConnectionStateHandler
        {
            // Invoked after _connectState has been updated, so Connected inside the handler
            // already reflects the new state.
            set { this._systemConnectionStateHandler = value; }
        }

        public RfidUhfAccessResultHandler RfidUhfAccessResultHandler
        {
            // Called only for results that arrive while no wait is in progress.
            set { this._rfidUhfAccessResultHandler = value; }
        }

        public RfidUhfInventoryHandler RfidUhfInventoryHandler
        {
            // Receives tags in the format held by _dataType when each tag arrives.
            set { this._rfidUhfInventoryHandler = value; }
        }

        public RfidUhfPowerGainChangeHandler RfidUhfPowerGainChangeHandler
        {
            set { this._rfidUhfPowerGainChangeHandler = value; }
        }

        public BarcodeDecodeDataHandler BarcodeDecodeDataHandler
        {
            set { this._barcodeDecodeDataHandler = value; }
        }

        #endregion

        /// <summary>
        /// Hex passes strings through unchanged. Char converts tag data from hex pairs to
        /// characters and write data from characters to hex pairs.
        /// </summary>
        public enum DataFormat
        {
              /// <summary>
              /// Hex is 0, so a default DataFormat value means Hex. Char follows as 1.
              /// </summary>
              Hex = 0
            , Char
        }
    }
}
