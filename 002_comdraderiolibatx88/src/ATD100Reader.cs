/*
 * Drives one handheld reader model over an ATransport by wrapping an ATDeviceATx88 and routing its
 * callbacks into the ATEAReader base. When the transport reports Connected, onStateChanged starts
 * the device and runs initReader. initReader reads the firmware version and detects which RFID and
 * barcode modules are fitted. onStateChanged may then start a background keep-alive thread that
 * polls the battery level while the reader is idle. Every device callback resets the shared
 * mFailCount and mLastTime, so any traffic postpones that poll, and onEvent forwards raw
 * sub-events to the detected module. The device-backed getters and setters share one pattern:
 * assertAction, a device call under a lock on mDevice, then checkError or resetError; many
 * settings instead throw RESULT_E_NOT_APPLICABLE.
 */
using System;
using System.Threading;

using com.draderio.lib.atx88.device;
using com.draderio.lib.atx88.types;
using com.draderio.lib.diagnostics;
using com.draderio.lib.device;
using com.draderio.lib.module.barcode;
using com.draderio.lib.module.barcode.spc;
using com.draderio.lib.module.barcode.ssi;
using com.draderio.lib.module.rfid.hf;
using com.draderio.lib.module.rfid.uhf;
using com.draderio.lib.module.rfid.uhf.atm;
using com.draderio.lib.reader;
using com.draderio.lib.reader.events;
using com.draderio.lib.reader.parameters;
using com.draderio.lib.reader.types;
using com.draderio.lib.transport;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.atx88
{
    /// <summary>
    /// Implements the device listener interface so that ATDeviceATx88 can call onActionChanged,
    /// onBatteryState, onEvent and the other listener methods on this instance; both constructors
    /// register it that way.
    /// </summary>
    public class ATD100Reader : ATEAReader, ATDeviceATx88.IDeviceEventListener
    {
        /// <summary>
        /// Pause passed to SysUtil.sleep by BackgroundProc whenever the reader is busy or the check
        /// interval has not yet elapsed. It is also roughly how long the loop can take to notice
        /// that mIsThreadAlive has gone false, unless a battery call is in progress.
        /// </summary>
        private static readonly int CHECK_INTERVAL = 200;
        private static readonly String PASSWORD_FORMAT = "*AT!{0}#";

        /// <summary>
        /// Keep-alive thread created in onStateChanged on Connected, then joined and cleared on
        /// Disconnected; it is null whenever no thread was started.
        /// </summary>
        private Thread mKeepAliveThread;
        /// <summary>
        /// Loop flag read by BackgroundProc. It is set true just before the thread starts and set
        /// false on Disconnected, which ends the loop.
        /// </summary>
        private Boolean mIsThreadAlive;
        /// <summary>
        /// Last known battery level, shared by initReader, getBatteryState and BackgroundProc. The
        /// keep-alive loop compares each new reading against it to decide whether to raise
        /// onBatteryState.
        /// </summary>
        private int mBatteryState;

        /*******************************************************************/

        /// <summary>
        /// Creates a new instance of the <see cref="ATD100Reader" /> class
        /// </summary>
        /// <param name="transport">The transport used to connect to the reader</param>
        public ATD100Reader(ATransport transport)
            : base(transport)
        {
            TAG = typeof(ATD100Reader).Name;

            // The device receives this instance as its event listener, so its callbacks arrive at
            // the listener methods further down.
            mDevice = new ATDeviceATx88(transport, this);

            mIsThreadAlive = false;
            mKeepAliveThread = null;
            mBatteryState = 0;
        }

        /// <summary>
        /// Same setup as the other constructor, with the session id handed to the base class.
        /// </summary>
        public ATD100Reader(int sessionId, ATransport transport)
            : base(sessionId, transport)
        {
            TAG = typeof(ATD100Reader).Name;

            mDevice = new ATDeviceATx88(transport, this);

            mIsThreadAlive = false;
            mKeepAliveThread = null;
            mBatteryState = 0;
        }

        /// <summary>
        /// Frees any managed or unmanaged resources used by the instance
        /// </summary>
        public void destroy()
        {
            // Check Module Object
            if (mDevice == null)
            {
                // Without a device, nothing is disconnected and base.destroy is never reached;
                // only mLastError records the failure.
                mLastError = ResultCode.RESULT_E_INVALID_MODULE;
                ATLog.e(TAG, "ERROR. destroy() - Failed to invalid module object");
                return;
            }

            // Disconnect
            base.disconnect();

            // Destory
            ATLog.i(TAG, LEVEL, "INFO. destroy()");
            base.destroy();
        }

        /// <summary>
        ///  Wake up the reader
        /// </summary>
        public void wakeUp()
        {
            // The base wake-up runs first, and OnWakeUp then reconnects according to
            // getBackupState.
            base.wakeUp();

            OnWakeUp();

            ATLog.i(TAG, LEVEL, "INFO. wakeUp()");
        }

        /// <summary>
        /// Wake up the reader
        /// </summary>
        /// <param name="listener">The listener to be notified when pump events are available</param>
        public void wakeUp(IATEAReaderEventListener listener)
        {
            base.wakeUp(listener);

            OnWakeUp();
            ATLog.i(TAG, LEVEL, "INFO. wakeUp()");
        }

        /// <summary>
        /// Puts the reader to sleep
        /// </summary>
        public void sleep()
        {
            // After the base sleep, OnSleep drops the transport connection; a later wakeUp
            // reconnects it according to getBackupState.
            base.sleep();

            OnSleep();
            ATLog.i(TAG, LEVEL, "INFO. sleep()");
        }

        /// <summary>
        /// Puts the reader to sleep
        /// </summary>
        /// <param name="listener">The listener to be notified when pump events are available</param>
        public void sleep(IATEAReaderEventListener listener)
        {
            base.sleep(listener);

            OnSleep();
            ATLog.i(TAG, LEVEL, "INFO. sleep()");
        }

        /// <summary>
        /// Chooses how to reconnect from the state returned by getBackupState. Listen goes back to
        /// listening, and Connecting or Connected call connect again. Any other state leaves the
        /// transport alone. A failed connect sets RESULT_E_REFUSED and returns before the info log.
        /// </summary>
        private void OnWakeUp()
        {
            // Check Module Object
            if (mDevice == null)
            {
                mLastError = ResultCode.RESULT_E_INVALID_MODULE;
                ATLog.e(TAG, "ERROR. OnWakeUp() - Failed to invalid module object");
                return;
            }

            // Reconnect
            switch (getBackupState())
            {
                case ConnectState.Listen:
                    base.listen();
                    break;

                case ConnectState.Connecting:
                case ConnectState.Connected:
                    if (base.connect() == false)
                    {
                        mLastError = ResultCode.RESULT_E_REFUSED;
                        ATLog.e(TAG, "ERROR. OnWakeUp() - Failed to reconnect");
                        return;
                    }

                    break;
            }

            ATLog.i(TAG, LEVEL, "INFO. OnWakeUp()");
        }

        private void OnSleep()
        {
            // Check Module Object
            if (mDevice == null)
            {
                mLastError = ResultCode.RESULT_E_INVALID_MODULE;
                ATLog.e(TAG, "ERROR. OnSleep() - Failed to invalid module object");
                return;
            }

            // Disconnect
            base.disconnect();

            ATLog.i(TAG, LEVEL, "INFO. OnSleep()");
        }

        /// <summary>
        /// Returns a code instead of throwing. An assertAction failure (no device, or an action
        /// still running) is caught and its code returned. The device reset result is stored in
        /// mLastError before it is compared.
        /// </summary>
        public override ResultCode reset()
        {
            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                mLastError = e.getCode();
                checkError();

                ATLog.e(TAG, "ERROR. reset() - Failed to assert action");
                return mLastError;
            }

            lock (mDevice)
            {
                if ((mLastError = ((ATDeviceATx88)mDevice).reset()) != ResultCode.RESULT_SUCCESS)
                {
                    checkError();

                    ATLog.e(TAG, "ERROR. reset() - Failed to start reset");
                    return mLastError;
                }

                resetError();

                ATLog.i(TAG, LEVEL, "INFO. reset()");
                return ResultCode.RESULT_SUCCESS;
            }
        }

        /// <summary>
        /// Same flow as reset, but the device is asked to restore its default parameters through
        /// resetParams.
        /// </summary>
        public override ResultCode defaultParameter()
        {
            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                mLastError = e.getCode();
                checkError();

                ATLog.e(TAG, "ERROR. defaultParameter() - Failed to assert action");
                return mLastError;
            }

            lock (mDevice)
            {
                if ((mLastError = ((ATDeviceATx88)mDevice).resetParams()) != ResultCode.RESULT_SUCCESS)
                {
                    checkError();

                    ATLog.e(TAG, "ERROR. defaultParameter() - Failed to start default parameters");
                    return mLastError;
                }

                resetError();

                ATLog.i(TAG, LEVEL, "INFO. defaultParameter()");
                return ResultCode.RESULT_SUCCESS;
            }
        }

        /// <summary>
        /// Declared to return a code, yet callers receive an ATException carrying
        /// RESULT_E_NOT_APPLICABLE and must catch it. The other unsupported members in this class
        /// behave the same way.
        /// </summary>
        public override ResultCode loadStoredData()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override ResultCode saveStoredData(StoredDataList datas)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override ResultCode removeAllStoreadData()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        /// <summary>
        /// assertAction is called outside the try, so its ATException reaches the caller without
        /// going through checkError. Only failures of the device call itself pass through
        /// checkError before being rethrown.
        /// </summary>
        public override BuzzerState getBuzzer()
        {
            BuzzerState value = BuzzerState.Disabled;

            assertAction();
            lock (mDevice)
            {
                try
                {
                    // The device returns an int that EnumExtension.valueOf maps onto BuzzerState.
                    // Disabled is only the initial value and is replaced whenever the read
                    // succeeds.
                    value = (BuzzerState)EnumExtension.valueOf(typeof(BuzzerState), ((ATDeviceATx88)mDevice).getBuzzer());
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, "ERROR. getBuzzer() - Failed to get buzzer [{0}]", mLastError);
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getBuzzer() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Sends the enum's underlying integer, which is the reverse of the mapping in getBuzzer.
        /// </summary>
        public override void setBuzzer(BuzzerState state)
        {
            assertAction();
            lock (mDevice)
            {
                try
                {
                    ((ATDeviceATx88)mDevice).setBuzzer((int)state);
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, "ERROR. setBuzzer({0}) - Failed to set buzzer [{1}]", state, mLastError);
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setBuzzer({0})", state);
        }

        public override Boolean getUseActionKey()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override void setUseActionKey(Boolean enabled)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }
        /// <summary>
        /// The reading is stored in mBatteryState rather than in a local. The keep-alive loop uses
        /// it as its baseline, so it will not report the same level again as a change.
        /// </summary>
        public override int getBatteryState()
        {
            assertAction();

            lock (mDevice)
            {
                try
                {
                    mBatteryState = ((ATDeviceATx88)mDevice).getBatteryRemains();
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. getBatteryState() - Failed to get battery state [{0}]", mLastError);
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getBatteryState() - [{0}]", mBatteryState);
            return mBatteryState;
        }

        /// <summary>
        /// Never queries the device. It logs the full firmware version as eight hex digits and
        /// returns -1, so callers must treat a negative value as unavailable.
        /// </summary>
        public override int getBatteryPercentage()
        {
            ATLog.e(TAG, "ERROR. getBatteryPercentage() - Not supported. [{0:X8}]", Version.getFullVersion());
            return -1;
        }

        public int getDisplayOffTime()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public void setDisplayOffTime(int time)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override int getAutoOffTime()
        {
            // The top byte of the full version decides support. For example, 0x01020304 >> 24 is
            // 1, which throws. The check runs before assertAction, so it applies even with no
            // device or with an action running.
            if ((Version.getFullVersion() >> 24) == 1)
            {
                // Not Supported
                throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
            }

            int value = 0;

            assertAction();

            lock (mDevice) {
                try
                {
                    value = ((ATDeviceATx88)mDevice).getAutoOffTime();
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. getAutoOffTime() - Failed to get auto off time [{0}]", mLastError);
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getAutoOffTime() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Same version gate as getAutoOffTime. The time is passed to the device without any range
        /// check here.
        /// </summary>
        public override void setAutoOffTime(int time)
        {
            if ((Version.getFullVersion() >> 24) == 1)
            {
                // Not Supported
                throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
            }

            assertAction();

            lock (mDevice) {
                try
                {
                    ((ATDeviceATx88)mDevice).setAutoOffTime(time);
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. setAutoOffTime({0}) - Failed to set auto off time [{1}]", time, mLastError);
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setAutoOffTime({0})", time);
        }
        /// <summary>
        /// Always reports Trigger, but still calls assertAction first, so it throws while an action
        /// is running or when there is no device.
        /// </summary>
        public override OperationMode getOperationMode()
        {
            assertAction();

            return OperationMode.Trigger;
        }

        public override void setOperationMode(OperationMode mode)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override DateTime getTime()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override void setTime(DateTime time)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override String getSerialNo()
        {
            // This starts empty, but it is either replaced by the device's value or an exception
            // is thrown. An empty result therefore means the device itself returned an empty
            // string.
            String serial = "";

            assertAction();
            lock (mDevice)
            {
                try {
                    serial = ((ATDeviceATx88)mDevice).getSerialNo();
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. getSerialNo() - Failed to get serial no [{0}]",
                        EnumExtension.toString(mLastError));
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSerialNo() - [{0}]", serial);
            return serial;
        }

        public override void setSerialNo(String serialNo, String password)
        {
            assertAction();

            // Runs after assertAction, so a busy reader reports RESULT_E_EXECUTING before the
            // password is checked. A password that does not equal SERIAL_NO_PWD throws
            // RESULT_E_INVALID_PASSWORD, without touching mLastError or the device.
            if (!SERIAL_NO_PWD.Equals(password))
            {
                ATLog.e(TAG, "ERROR. invalid password");
                throw new ATException(ResultCode.RESULT_E_INVALID_PASSWORD);
            }

            lock (mDevice)
            {
                try
                {
                    ((ATDeviceATx88)mDevice).setSerialNo(serialNo);
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. setSerialNo([{0}]) - Failed to set serial no [{1}]", serialNo,
                        EnumExtension.toString(mLastError));
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSerialNo([{0}])", serialNo);
        }

        public override int getStoredTagCount()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public Boolean getAutoSaveMode()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public void setAutoSaveMode(Boolean enabled)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override Boolean getStoredMode()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override void setStoredMode(Boolean enabled)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        /*******************************************************************/

        /// <summary>
        /// Event that is fired as the state of the underlying transport changes.
        /// </summary>
        /// <param name="state">The new state of the underlying transport</param>
        /// <param name="parameters">입력 된 파라메터</param>
        public override void onStateChanged(ConnectState state, Object parameters)
        {
            switch (state)
            {
                case ConnectState.Connected:
                    // On Connected, the device is started, initReader detects the modules, and
                    // Version.isValidDevice checks the firmware. Any failure disconnects and
                    // returns early, so onReaderStateChanged is not raised for that Connected
                    // event.
                    if (mDevice.start() == false)
                    {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Failed to start module", EnumExtension.toString(state));
                        base.disconnect();
                        return;
                    }

                    if (initReader() == false)
                    {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Failed to initialize reader", EnumExtension.toString(state));
                        base.disconnect();
                        return;
                    }

                    if (Version.isValidDevice(TAG) == false)
                    {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Invalid device", EnumExtension.toString(state));
                        base.disconnect();
                        return;
                    }

                    // Counts as fresh contact: clearing mFailCount and setting mLastTime makes the
                    // first keep-alive poll wait a full mCheckInterval.
                    mFailCount = 0;
                    mLastTime = Environment.TickCount;

                    // A keep-alive thread is started only when mCheckInterval is positive and the
                    // transport's runtime type is not exactly ATransportNetwork. GetType().Equals
                    // does not match subclasses, so a subclass of ATransportNetwork still gets the
                    // thread.
                    if (mCheckInterval > 0)
                    {
                        if (mDevice.getTransport().GetType().Equals(typeof(ATransportNetwork)) == false)
                        {
							mKeepAliveThread = new Thread(BackgroundProc);
                            // As a background thread, it does not keep the process alive on its
                            // own.
                            mKeepAliveThread.IsBackground = true; 
                            // The flag is set before Start, so the loop's first check already sees
                            // true.
                            mIsThreadAlive = true;
                            mKeepAliveThread.Start();
                        }
                    }
                    else
                    {
                        mKeepAliveThread = null;
                    }

                    break;

                case ConnectState.Disconnected:
                    // Clearing the flag before Join lets BackgroundProc leave its loop. Join then
                    // blocks until the current sleep or battery read finishes, and any exception
                    // from Join is swallowed.
                    mIsThreadAlive = false;
                    if (mKeepAliveThread != null && mKeepAliveThread.IsAlive == true)
                    {
                        try
                        {
                            mKeepAliveThread.Join();
                        }
                        catch (Exception)
                        {

                        }
                    }
                    mKeepAliveThread = null;

                    // The device is stopped after the keep-alive thread has been joined. mAction
                    // is then set back to Ready, so assertAction accepts calls after a reconnect.
                    mDevice.stop();

                    mAction = ActionState.Ready;
                    break;
            }

            // Listeners are told of every state that reaches this point, including states other
            // than Connected and Disconnected, which need no local handling.
            base.onReaderStateChanged(state, parameters);
            ATLog.i(TAG, LEVEL, "EVENT. onStateChanged({0})", EnumExtension.toString(state));
        }

        /// <summary>
        /// Thread-pool callback that re-runs initialization of the UHF module; its argument is not
        /// used.
        /// </summary>
        private void InitModuleProc(Object obj)
        {
            mRfidUhf.initMoudle();
        }

        /// <summary>
        /// Event that is fired as the state of the device's action key changes.
        /// </summary>
        /// <param name="code">The code associated with the action key</param>
        /// <param name="action">The current action of the device</param>
        /// <param name="parameters">입력 된 파라메터</param>
        public void onActionChanged(ResultCode code, ActionType action, Object parameters)
        {
            // Any callback from the device resets the keep-alive bookkeeping, which pushes the
            // next battery poll a full interval away.
            mFailCount = 0;
            mLastTime = Environment.TickCount;

            mAction = ActionUtil.getAction(action);
            // When the device returns to Ready right after an RFID_UHF_INITIALIZE action, UHF
            // module initialization is queued on the thread pool, so this callback returns without
            // waiting for it.
            if (mAction == ActionState.Ready && mLastAction == ActionState.RFID_UHF_INITIALIZE)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(InitModuleProc));
            }

            onReaderActionChanged(code, mAction, parameters);

            // mLastAction is updated only after listeners have been notified, so the check above
            // always compares against the previous action.
            mLastAction = mAction;
            // A successful RFID_UHF_READ_TAG ends the operation: the UHF module is stopped, or the
            // barcode module is stopped when no UHF module is present.
            if (code == ResultCode.RESULT_SUCCESS && action == ActionType.RFID_UHF_READ_TAG)
            {
                if (mRfidUhf != null)
                {
                    mRfidUhf.stop();
                }
                else if (mBarcode != null)
                {
                    mBarcode.stop();
                }
            }

            ATLog.i(TAG, LEVEL, "EVENT. onActionChanged([{0}], {1})", EnumExtension.toString(code), EnumExtension.toString(action));
        }

        /// <summary>
        /// Event that is fired as the state of the device's operation mode changes.
        /// </summary>
        /// <param name="mode">The current operation mode of the device</param>
        /// <param name="parameters">입력 된 파라메터</param>
        public void onOperationModeChanged(OperationMode mode, Object parameters)
        {
            // Operation-mode and battery callbacks also count as device contact before they are
            // forwarded to the base class's dispatch.
            mFailCount = 0;
            mLastTime = Environment.TickCount;

            onReaderOperationModeChanged(mode, parameters);
            ATLog.i(TAG, LEVEL, "EVENT. onOperationModeChanged({0})", EnumExtension.toString(mode));
        }

        /// <summary>
        /// Event that is fired as the level of the device's battery changes.
        /// </summary>
        /// <param name="batteryState">The state of the battery</param>
        public void onBatteryState(int batteryState, Object parameters)
        {
            mFailCount = 0;
            mLastTime = Environment.TickCount;

            onReaderBatteryState(batteryState, parameters);
            ATLog.i(TAG, LEVEL, "EVENT. onBatteryState({0})", batteryState);
        }

        /// <summary>
        /// Key events from the device are only logged; nothing is passed on to listeners.
        /// </summary>
        public void onKeyEvent(Byte keyCode, Byte keyState)
        {
            // Not Supported
            ATLog.i(TAG, LEVEL, "Not supported");
        }

        public void onEvent(int sub, Byte[] data)
        {
            // sub is a single-character code from the device. 'A', 'F', 'T' and 'p' go to the UHF
            // module, and 'C' goes to the barcode module. Any other code is dropped, and so is a
            // code whose module is null. For example, sub 'C' with mBarcode set calls
            // mBarcode.PumpEvent('C', data).
            switch (sub)
            {
                case ('A'):     // IM
                case ('F'):
                case ('T'):     // ATM
                case ('p'): // UPDATE
                    if (mRfidUhf != null)
                    {
                        mRfidUhf.PumpEvent(sub, data);
                    }
                    break;

                case ('C'):     // CODE
                    if (mBarcode != null)
                    {
                        mBarcode.PumpEvent(sub, data);
                    }
                    break;
            }
        }


        /*******************************************************************/
        public override Boolean initReader()
        {
            // Runs start-up in a fixed order: firmware version, key action, module info, module
            // detection and allocation, module initialization, then battery. It returns false at
            // the first failure, which makes onStateChanged disconnect.
            lock (this) {
                ATDeviceATx88 device = (ATDeviceATx88)mDevice;
                int option = 0;
                
                // Check Firmware Version
                mVersion = mDevice.getVersion();
                if (String.IsNullOrEmpty(mVersion) == true)
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to unknown firmware version");
                    return false;
                }
                ATLog.i(TAG, LEVEL, "INFO. Version : [{0}]", mVersion);

                // The version string goes to Version.setVersion. getAutoOffTime, setAutoOffTime
                // and onStateChanged later query Version.
                Version.setVersion(mVersion);

                try
                {
                    // The key action is set to 0 before any module is probed; a failure here
                    // aborts initialization.
                    device.setKeyAction(0);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to disable key action");
                    return false;
                }

                try
                {
                    // initModuleInfo runs before any getModuleInfo call in this method.
                    device.initModuleInfo();
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to initialize device option");
                    return false;
                }

                // Get RFID Option
                try
                {
                    option = device.getModuleInfo(DeviceOptionType.RFID_UHF);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to get RFID UHF module");
                    return false;
                }

                // The UHF option is tried first, and only a value of 0 falls back to the HF query;
                // whichever value results goes to allocateRfid. The barcode probe below follows
                // the same pattern, with 2D tried before 1D.
                if (option == 0)
                {
                    // RFID HF
                    try
                    {
                        option = device.getModuleInfo(DeviceOptionType.RFID_HF);
                    }
                    catch (ATException e)
                    {
                        ATLog.e(TAG, e, "ERROR. initReader() - Failed to get RFID HF module");
                        return false;
                    }
                }

                allocateRfid(option);

                // Get Barcode Option
                try
                {
                    option = device.getModuleInfo(DeviceOptionType.Barcode2D);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to get 2D barcode");
                    return false;
                }

                if (option == 0)
                {
                    // Barcode 1D
                    try
                    {
                        option = device.getModuleInfo(DeviceOptionType.Barcode1D);
                    }
                    catch (ATException e)
                    {
                        ATLog.e(TAG, e, "ERROR. initReader() - Failed to get 1D barcode");
                        return false;
                    }
                }

                allocateBarcode(option);

                // Initialize Barcode
                if (mBarcode != null && mBarcode.initMoudle() == false)
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize barcode module");
                    return false;
                }

                // Initialize RFID HF
                if (mRfidHf != null && mRfidHf.initMoudle() == false)
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize rfid hf module");
                    return false;
                }

                // Initialize RFID UHF
                if (mRfidUhf != null && mRfidUhf.initMoudle() == false)
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize rfid uhf module");
                    return false;
                }

                // Get Battery State
                try
                {
                    // Seeds mBatteryState. The first keep-alive poll reports its reading anyway,
                    // because of firstExecute.
                    mBatteryState = device.getBatteryRemains();
                }
                catch(ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to get battery state");
                    return false;
                }
                ATLog.i(TAG, LEVEL, "INFO. Battery State : [{0}]", mBatteryState);

                return true;
            }
        }

        public override NotifyMethod getAlertNotify()
        {
            NotifyMethod value = null;

            assertAction();
            lock (mDevice)
            {
                try
                {
                    // The raw device value is wrapped in a NotifyMethod, and BEEP is always
                    // cleared in the returned object, whatever the device reported.
                    value = new NotifyMethod(((ATDeviceATx88)mDevice).getAlertNotify());
                    value.setMethods(NotifyMethod.BEEP, false);
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. getAlertNotify() - Failed to get alert notify [{0}]", e.getCode());
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getAlertNotify() - [{0}]", value);
            return value;
        }

        public override NotifyMethod getButtonNotify()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override NotifyTimeType getButtonNotifyTime()
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        /// <summary>
        /// method.getValue() is sent as it is. A null method throws NullReferenceException, which
        /// the ATException catch does not handle.
        /// </summary>
        public override void setAlertNotify(NotifyMethod method)
        {
            assertAction();
            lock (mDevice)
            {
                try
                {
                    ((ATDeviceATx88)mDevice).setAlertNotify(method.getValue());
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. setAlertNotify([{0}]) - Failed to set alert notify [{1}]",
                        method, e.getCode());
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setAlertNotify([{0}])", method);
        }

        public override void setButtonNotify(NotifyMethod method)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }

        public override void setButtonNotifyTime(NotifyTimeType time)
        {
            // Not Supported
            throw new ATException(ResultCode.RESULT_E_NOT_APPLICABLE);
        }
        
        /*******************************************************************/
        private void allocateRfid(int value)
        {
            // Maps a module option code onto mRfidUhf. Each listed UHF variant gets an
            // ATRfidUhfATD with its module type, while RFID_HF and any unlisted code, including 0,
            // leave mRfidUhf null. Only the R420US case also sets mRfidHf to null; the other cases
            // leave mRfidHf unchanged.
            switch (value)
            {
                case DeviceOption.RFID_UHF:
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.RFID_M5e, this);
                    break;

                case DeviceOption.RFID_HF:
                    mRfidUhf = null;
                    break;

                case DeviceOption.RFID_UHF_R420EU:
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.RFID_R420EU, this);
                    break;

                case DeviceOption.RFID_UHF_R420KR:
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.RFID_R420KR, this);
                    break;

                case DeviceOption.RFID_UHF_R420US:
                    mRfidHf = null;
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.RFID_R420US, this);
                    break;

                case DeviceOption.RFID_UHF_R902KR:
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.RFID_JRP400, this);
                    break;

                default:
                    mRfidUhf = null;
                    break;
            }

            ATLog.i(TAG, LEVEL, "INFO. allocateRfidUhf({0})", value);
        }

        private void allocateBarcode(int value)
        {
            // BARCODE_1D maps to ATBarcodeSsiSE4710, and both SE965 options share
            // ATBarcodeSsiSE965. A value of 0, or any unlisted code, leaves mBarcode null, which
            // initReader then skips.
            switch (value)
            {
                case DeviceOption.BARCODE_1D:
                    mBarcode = new ATBarcodeSsiSE4710(this);
                    break;

                case DeviceOption.BARCODE_1D_SE965:
                    mBarcode = new ATBarcodeSsiSE965(this);
                    break;

                case DeviceOption.BARCODE_1D_SE965_HV:
                    mBarcode = new ATBarcodeSsiSE965(this);
                    break;

                case DeviceOption.BARCODE_2D_N3603:
                    mBarcode = new ATBarcodeSpcN36XX(this);
                    break;

                default:
                    mBarcode = null;
                    break;
            }

            ATLog.i(TAG, LEVEL, "INFO. allocateBarcode({0})", value);
        }

        /// <summary>
        /// Guard called by the device-backed operations. It records the failure in mLastError and
        /// throws: first RESULT_E_INVALID_MODULE when there is no device, then RESULT_E_EXECUTING
        /// when the action state is not Ready.
        /// </summary>
        protected void assertAction()
        {
            if (mDevice == null)
            {
                mLastError = ResultCode.RESULT_E_INVALID_MODULE;
                ATLog.e(TAG, "ERROR. assertAction() - Failed to invalid module object");
                throw new ATException(ResultCode.RESULT_E_INVALID_MODULE);
            }

            // Check Action
            if (mAction != ActionState.Ready)
            {
                mLastError = ResultCode.RESULT_E_EXECUTING;
                ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation");
                throw new ATException(mLastError);
            }
        }

        private void DisconnectCallback(Object obj)
        {
            ATLog.e(TAG, "ERROR. try to disconnect.");
            mDevice.stop();
        }

        /// <summary>
        /// Keep-alive loop. While the reader is Ready and more than mCheckInterval of TickCount
        /// milliseconds have passed since mLastTime, it reads the battery; otherwise it sleeps for
        /// CHECK_INTERVAL. Example: with mLastTime 10000, mCheckInterval 5000 and TickCount 15001,
        /// the gap is 5001, which is greater than 5000, so it polls.
        /// </summary>
        private void BackgroundProc()
        {
            Boolean firstExecute = true;
            int batteryRemains = 0;

            ATLog.i(TAG, LEVEL, "+++ INFO. BackgroundProc");

            // The device reference is cast once at start, and the loop uses that same object for
            // its whole life.
            ATDeviceATx88 device = (ATDeviceATx88)mDevice;

            while (mIsThreadAlive == true)
            {
                if (mAction == ActionState.Ready)
                {
                    // Subtracting two tick counts keeps the elapsed value correct across the int
                    // wrap of Environment.TickCount, as long as the real gap stays under about
                    // 24.9 days.
                    if ((Environment.TickCount - mLastTime) > mCheckInterval)
                    {
                        try
                        {
                            // Only the device call is locked, so public accessors wait only for
                            // the battery read, not for listener notification.
                            lock (mDevice)
                            {
                                batteryRemains = device.getBatteryRemains();
                            }

                            // The first successful reading is always reported; later readings are
                            // reported only when they differ from mBatteryState. onBatteryState
                            // then also refreshes mLastTime and mFailCount.
                            if ((batteryRemains != mBatteryState) || firstExecute)
                            {
                                firstExecute = false;
                                mBatteryState = batteryRemains;
                                onBatteryState(mBatteryState, null);
                            }
                        }
                        catch (ATException e)
                        {
                            // A failed read is logged and the loop carries on; it neither stops
                            // the thread nor disconnects.
                            mLastError = e.getCode();
                            checkError();

                            ATLog.e(TAG, e, "ERROR. mBackground.run() - Failed to get battery state [{0}]",
                                EnumExtension.toString(mLastError));
                        }

                        resetError();
                    }
                    else
                    {
                        SysUtil.sleep(CHECK_INTERVAL);
                    }
                }
                else
                {
                    // While an action is running, no poll is made at all.
                    SysUtil.sleep(CHECK_INTERVAL);
                }
            }

            ATLog.i(TAG, LEVEL, "--- INFO. BackgroundProc");
        }
    }
}
