/*
 * Adapts an ATx88 device to the ATEAReader API. Each configuration getter or setter first checks
 * that no action is running. It then locks the device object, forwards the call to ATDeviceATx88,
 * and records the outcome in mLastError through checkError or resetError. The device reports
 * connection, action, mode, battery and tag events back through the listener methods. On connect,
 * onStateChanged starts the device, runs initReader to read the firmware version and allocate the
 * UHF, HF and barcode modules, and may start a thread that polls the battery level while the
 * reader is idle. Sleep disconnects, and wake-up reconnects or listens again according to a saved
 * connection state; features the device lacks throw ATException with NotSupported.
 */
namespace com.draderio.lib.atx88
{
    using System;
    using System.Threading;

    using com.draderio.lib.atx88.device;
    using com.draderio.lib.atx88.types;
    using com.draderio.lib.device;
    using com.draderio.lib.diagnostics;
    using com.draderio.lib.module.barcode;
    using com.draderio.lib.module.barcode.spc;
    using com.draderio.lib.module.barcode.ssi;
    using com.draderio.lib.module.rfid.hf;
    using com.draderio.lib.module.rfid.uhf;
    using com.draderio.lib.module.rfid.uhf.atm;
    using com.draderio.lib.protocol;
    using com.draderio.lib.reader;
    using com.draderio.lib.reader.events;
    using com.draderio.lib.reader.parameters;
    using com.draderio.lib.reader.types;
    using com.draderio.lib.transport;
    using com.draderio.lib.transport.types;
    using com.draderio.lib.types;
    using com.draderio.lib.util;
    using com.draderio.lib.util.diagnotics;

    using Version = com.draderio.lib.util.Version;

    /// <summary>
    /// The reader also serves as the device's event listener, so the ATDeviceATx88 built in each
    /// constructor calls back into this same instance.
    /// </summary>
    public sealed class ATD100Reader : ATEAReader, ATDeviceATx88.IDeviceEventListener
    {
        /// <summary>
        /// Sleep time in milliseconds between keep-alive loop passes when no battery poll is due or
        /// an action is running; mCheckInterval separately sets how long the device must be quiet
        /// before a poll.
        /// </summary>
        private static readonly int CHECK_INTERVAL = 200;
        private static readonly string PASSWORD_FORMAT = "*AT!{0}#";

        /// <summary>
        /// Runs BackgroundProc; created only on Connected when mCheckInterval is positive and the
        /// transport is not ATransportNetwork, and set to null on Disconnected.
        /// </summary>
        private Thread mKeepAliveThread;
        /// <summary>
        /// Loop flag read by BackgroundProc; clearing it and then joining the thread is how
        /// Disconnected stops polling.
        /// </summary>
        private bool mIsThreadAlive;
        /// <summary>
        /// Last battery level read from the device, written by initReader, getBatteryState and the
        /// poll loop; the poll loop compares each new reading against it to decide whether to raise
        /// onBatteryState.
        /// </summary>
        private int mBatteryState;

        public ATD100Reader(ATransport transport) : base(transport)
        {
            TAG = typeof(ATD100Reader).Name;

            // Passing this as the listener routes device events into onStateChanged,
            // onActionChanged and the other handlers below.
            mDevice = new ATDeviceATx88(transport, this);
            mIsThreadAlive = false;
            mKeepAliveThread = null;
            mBatteryState = 0;
        }

        public ATD100Reader(int sessionId, ATransport transport) : base(sessionId, transport)
        {
            TAG = typeof(ATD100Reader).Name;

            // Same setup as the single-argument constructor, with the session id handed to the
            // base class.
            mDevice = new ATDeviceATx88(transport, this);
            mIsThreadAlive = false;
            mKeepAliveThread = null;
            mBatteryState = 0;
        }

        public new void destroy()
        {
            // With no device object, only InvalidModule is recorded and base.destroy is never
            // reached; otherwise the reader disconnects before the base teardown.
            if (mDevice == null)
            {
                mLastError = ResultCode.InvalidModule;
                ATLog.e(TAG, "ERROR. destroy() - Failed to invalid module object");
                return;
            }

            disconnect();

            ATLog.i(TAG, LEVEL, "INFO. destroy()");
            base.destroy();
        }

        public new void wakeUp()
        {
            // The base wake-up runs first, then OnWakeUp restores the link according to the saved
            // connection state.
            base.wakeUp();

            OnWakeUp();

            ATLog.i(TAG, LEVEL, "INFO. wakeUp()");
        }

        public new void wakeUp(IATEAReaderEventListener listener)
        {
            base.wakeUp(listener);

            OnWakeUp();

            ATLog.i(TAG, LEVEL, "INFO. wakeUp()");
        }

        public new void sleep()
        {
            // The base sleep runs first, then OnSleep drops the connection; a later wakeUp
            // reconnects or listens again.
            base.sleep();
            OnSleep();

            ATLog.i(TAG, LEVEL, "INFO. sleep()");
        }

        public new void sleep(IATEAReaderEventListener listener)
        {
            base.sleep(listener);
            OnSleep();

            ATLog.i(TAG, LEVEL, "INFO. sleep()");
        }

        private void OnWakeUp()
        {
            if (mDevice == null)
            {
                mLastError = ResultCode.InvalidModule;
                ATLog.e(TAG, "ERROR. OnWakeUp() - Failed to invalid module object");
                return;
            }

            // The state from getBackupState picks the recovery: Listen reopens listening,
            // Connecting or Connected reconnect, and any other state leaves the reader as it is.
            ConnectState state = getBackupState();
            switch (state)
            {
                case ConnectState.Listen:
                    listen();
                    break;
                case ConnectState.Connecting:
                case ConnectState.Connected:
                    // On reconnect failure ConnectFail is kept in mLastError and the success log
                    // line is skipped.
                    if (!connect())
                    {
                        mLastError = ResultCode.ConnectFail;
                        ATLog.e(TAG, "ERROR. OnWakeUp() - Failed to reconnect");
                        return;
                    }
                    break;
            }

            ATLog.i(TAG, LEVEL, "INFO. OnWakeUp()");
        }

        private void OnSleep()
        {
            if (mDevice == null)
            {
                mLastError = ResultCode.InvalidModule;
                ATLog.e(TAG, "ERROR. OnSleep() - Failed to invalid module object");
                return;
            }

            disconnect();

            ATLog.i(TAG, LEVEL, "INFO. OnSleep()");
        }

        #region IATDeviceReader functions
        public sealed override ResultCode reset()
        {
            // assertAction rejects the call when there is no device or an action is running;
            // unlike the getters and setters below, reset turns that failure into a returned code
            // instead of letting it propagate.
            try { assertAction(); }
            catch (ATException ex)
            {
                mLastError = ex.getCode();
                checkError();
                ATLog.e(TAG, "ERROR. reset() - Failed to assert action");
                return mLastError;
            }

            // Locking the device keeps this command from interleaving with other callers and with
            // the battery read in BackgroundProc, which takes the same lock.
            lock (mDevice)
            {
                // mLastError takes the device result inside the condition, so on failure it
                // already holds the code that is returned.
                if ((mLastError = ((ATDeviceATx88)mDevice).reset()) != ResultCode.NoError)
                {
                    checkError();
                    ATLog.e(TAG, "ERROR. reset() - Failed to start reset");
                    return mLastError;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. reset()");

                return ResultCode.NoError;
            }
        }

        public sealed override ResultCode defaultParameter()
        {
            try { assertAction(); }
            catch (ATException ex)
            {
                mLastError = ex.getCode();
                checkError();
                ATLog.e(TAG, "ERROR. defaultParameter() - Failed to assert action");
                return mLastError;
            }

            lock (mDevice)
            {
                // Same flow as reset, but asks the device to restore its default parameters
                // through resetParams.
                if ((mLastError = ((ATDeviceATx88)mDevice).resetParams()) != ResultCode.NoError)
                {
                    checkError();
                    ATLog.e(TAG, "ERROR. defaultParameter() - Failed to start default parameters");
                    return mLastError;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. defaultParameter()");

                return ResultCode.NoError;
            }
        }

        public sealed override ResultCode loadStoredData()
        {
            // The stored-data features are not provided here; this method and the next two throw
            // NotSupported rather than returning a code.
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override ResultCode saveStoredData(StoredDataList datas)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override ResultCode removeAllStoreadData()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override BuzzerState getBuzzer()
        {
            BuzzerState state = BuzzerState.Off;

            // Unlike reset, this method lets ATException from assertAction or the device reach the
            // caller, after the device error has been recorded through checkError.
            assertAction();

            lock (mDevice)
            {
                // The device returns a raw int, which EnumExtension.valueOf maps back to a
                // BuzzerState.
                try { state = (BuzzerState)EnumExtension.valueOf(typeof(BuzzerState), ((ATDeviceATx88)mDevice).getBuzzer()); }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, "ERROR. getBuzzer() - Failed to get buzzer [{0}]", mLastError);
                    // Rethrowing with throw ex resets the exception's stack trace to this point
                    // instead of the device call.
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getBuzzer() - [{0}]", state);
            return state;
        }

        public sealed override void setBuzzer(BuzzerState state)
        {
            assertAction();

            lock (mDevice)
            {
                // The enum is sent as its underlying int, the reverse of the conversion in
                // getBuzzer.
                try { ((ATDeviceATx88)mDevice).setBuzzer((int)state); }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, "ERROR. setBuzzer({0}) - Failed to set buzzer [{1}]", state, mLastError);
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setBuzzer({0})", state);
        }

        public sealed override bool getUseActionKey()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override void setUseActionKey(bool enabled)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// 배터리 상태
        /// </summary>
        /// <returns></returns>
        public sealed override int getBatteryState()
        {
            assertAction();

            lock (mDevice)
            {

                // The reading is cached in mBatteryState as well as returned, so the poll loop
                // compares its later readings against this value.
                try { mBatteryState = ((ATDeviceATx88)mDevice).getBatteryRemains(); }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, ex, "ERROR. getBatteryState() - Failed to get battery state [{0}]", mLastError);
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getBatteryState() - [{0}]", mBatteryState);
            return mBatteryState;
        }
        /// <summary>
        /// 배터리 잔여량
        /// </summary>
        /// <returns></returns>
        public sealed override int getBatteryPercentage()
        {
            // The device is never queried and -1 is always returned; the full version is logged as
            // eight hex digits alongside the message.
            ATLog.e(TAG, "ERROR. getBatteryPercentage() - Not supported. [{0:X8}]", Version.getFullVersion());
            return -1;
        }

        public int getDisplayOffTime()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public void setDisplayOffTime(int time)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override int getAutoOffTime()
        {
            // Shifting right by 24 keeps the top byte of the full version; for example 0x01020304
            // gives 1 and the call is refused, while 0x02000000 gives 2 and the device is queried.
            if (Version.getFullVersion() >> 24 == 1)
                throw new ATException(ResultCode.NotSupported);

            int time = 0;

            assertAction();

            lock (mDevice)
            {
                try { time = ((ATDeviceATx88)mDevice).getAutoOffTime(); }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, ex, "ERROR. getAutoOffTime() - Failed to get auto off time [{0}]", mLastError);
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getAutoOffTime() - [{0}]", time);
            return time;
        }

        public sealed override void setAutoOffTime(int time)
        {
            // The same version gate as getAutoOffTime, checked before assertAction, so
            // NotSupported is thrown even while an action is running.
            if (Version.getFullVersion() >> 24 == 1)
                throw new ATException(ResultCode.NotSupported);

            assertAction();

            lock (mDevice)
            {
                try { ((ATDeviceATx88)mDevice).setAutoOffTime(time); }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, ex, "ERROR. setAutoOffTime({0}) - Failed to set auto off time [{1}]", time, mLastError);
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setAutoOffTime({0})", time);
        }

        public sealed override OperationMode getOperationMode()
        {
            // The mode is not read from the device; once assertAction passes, Normal is returned,
            // so the call still fails with InOperation during an action.
            assertAction();

            return OperationMode.Normal;
        }

        public sealed override void setOperationMode(OperationMode mode)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override System.DateTime getTime()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override void setTime(System.DateTime time)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override string getSerialNo()
        {
            // The empty starting value is never returned on a device failure, because that path
            // rethrows.
            string serialNo = "";

            assertAction();

            lock (mDevice)
            {
                try { serialNo = ((ATDeviceATx88)mDevice).getSerialNo(); }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, ex, "ERROR. getSerialNo() - Failed to get serial no [{0}]", mLastError.toString());
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSerialNo() - [{0}]", serialNo);
            return serialNo;
        }

        public sealed override void setSerialNo(string serialNo, string password)
        {
            assertAction();

            // The password is checked after assertAction but before the device lock; a mismatch
            // throws InvalidPassword without touching mLastError.
            if (!SERIAL_NO_PWD.Equals(password))
            {
                ATLog.e(TAG, "ERROR. invalid password");
                throw new ATException(ResultCode.InvalidPassword);
            }

            lock (mDevice)
            {
                try { ((ATDeviceATx88)mDevice).setSerialNo(serialNo); }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, ex, "ERROR. setSerialNo([{0}]) - Failed to set serial no [{1}]", serialNo, mLastError.toString());
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSerialNo([{0}])", serialNo);
        }

        /// <summary>
        /// 기록 데이터 개수를 읽어온다.
        /// </summary>
        /// <returns></returns>
        public sealed override int getStoredTagCount()
        {
            throw new ATException(ResultCode.NotSupported);
        }
        /// <summary>
        /// 자동 기록 설정 상태
        /// </summary>
        /// <returns></returns>
        public bool getAutoSaveMode()
        {
            throw new ATException(ResultCode.NotSupported);
        }
        /// <summary>
        /// 자동 기록 설정 상태 변경
        /// </summary>
        /// <param name="enabled"></param>
        public void setAutoSaveMode(bool enabled)
        {
            throw new ATException(ResultCode.NotSupported);
        }
        /// <summary>
        /// 통합 모드 설정 상태
        /// </summary>
        /// <returns></returns>
        public sealed override bool getStoredMode()
        {
            throw new ATException(ResultCode.NotSupported);
        }
        /// <summary>
        /// 통합 모드 설정 상태
        /// </summary>
        /// <param name="enabled"></param>
        public sealed override void setStoredMode(bool enabled)
        {
            throw new ATException(ResultCode.NotSupported);
        }
        #endregion

        #region EmbededKeepAlive
        /// <summary>
        /// Disconnected stops the poll thread and the device, then forces mAction to Stop so
        /// assertAction accepts calls again. Connected starts the device, builds the modules and
        /// validates the device, disconnecting and returning on the first failure, so listeners
        /// never see Connected for a device that failed setup. Every other state is only passed on
        /// to onReaderStateChanged.
        /// </summary>
        public sealed override void onStateChanged(ConnectState state, object parameters)
        {
            switch (state)
            {
                case ConnectState.Disconnected:
                    // The flag is cleared before Join so BackgroundProc can leave its loop; it
                    // sees the change after its current sleep of up to CHECK_INTERVAL or its
                    // current battery read.
                    mIsThreadAlive = false;
                    if (mKeepAliveThread != null && mKeepAliveThread.IsAlive)
                    {
                        try { mKeepAliveThread.Join(); }
                        catch (Exception ex) { }
                    }

                    mKeepAliveThread = null;

                    // mAction is reset after the device stops, so a scan cut off by the disconnect
                    // does not leave the reader marked as busy.
                    mDevice.stop();
                    mAction = ActionState.Stop;
                    break;
                case ConnectState.Connected:
                    if (!mDevice.start())
                    {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Failed to start module", state.toString());
                        disconnect();
                        return;
                    }

                    if (!initReader())
                    {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Failed to initialize reader", state.toString());
                        disconnect();
                        return;
                    }

                    if (!Version.isValidDevice(TAG))
                    {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Invalid device", state.toString());
                        disconnect();
                        return;
                    }

                    // Resetting the failure count and activity time starts the keep-alive timer
                    // from the moment of connection.
                    mFailCount = 0;
                    mLastTime = Environment.TickCount;

                    if (mCheckInterval > 0)
                    {
                        // GetType().Equals matches the exact class only, so the thread is skipped
                        // just for a transport whose runtime type is exactly ATransportNetwork.
                        if (!mDevice.getTransport().GetType().Equals(typeof(ATransportNetwork)))
                        {
                            mKeepAliveThread = new Thread(BackgroundProc);
                            // As a background thread it does not keep the process alive if the
                            // loop is still running at exit.
                            mKeepAliveThread.IsBackground = true;
                            mIsThreadAlive = true;
                            mKeepAliveThread.Start();
                        }
                    }
                    else
                        mKeepAliveThread = null;
                    break;
            }

            onReaderStateChanged(state, parameters);

            ATLog.i(TAG, LEVEL, "EVENT. onStateChanged({0})", state.toString());
        }
        /// <summary>
        /// RFID UHF init
        /// </summary>
        /// <param name="obj"></param>
        private void InitModuleProc(object obj)
        {
            // Queued on the thread pool by onActionChanged, so the event callback does not wait
            // while the UHF module is set up again.
            mRfidUhf.initMoudle();
        }

        public void onActionChanged(ResultCode code, ActionType action, object parameters)
        {
            // Every device event counts as activity: resetting mFailCount and mLastTime pushes the
            // next battery poll in BackgroundProc out by mCheckInterval.
            mFailCount = 0;
            mLastTime = Environment.TickCount;
            // ActionUtil.getAction maps the device ActionType to the reader-level ActionState that
            // assertAction and BackgroundProc check.
            mAction = ActionUtil.getAction(action);

            // A move from OperationModeChanging to Stop marks the end of a mode change, and only
            // then is the UHF module reinitialized; mLastAction is updated after the listeners
            // run, so this check sees the previous action.
            if (mAction == ActionState.Stop && mLastAction == ActionState.OperationModeChanging)
                ThreadPool.QueueUserWorkItem(new WaitCallback(InitModuleProc));

            onReaderActionChanged(code, mAction, parameters);

            mLastAction = mAction;

            // After a successful stop reply, the scan is stopped on the UHF module if one exists,
            // otherwise on the barcode module. Both are never stopped.
            if (code == ResultCode.NoError && action == ActionType.Stop)
            {
                if (mRfidUhf != null)
                    mRfidUhf.stop();
                else if (mBarcode != null)
                    mBarcode.stop();
            }

            ATLog.i(TAG, LEVEL, "EVENT. onActionChanged([{0}], {1})", code.toString(), action.toString());
        }

        public void onOperationModeChanged(OperationMode mode, object parameters)
        {
            // Only refreshes the activity timestamps and forwards the new mode to the reader
            // listeners.
            mFailCount = 0;
            mLastTime = Environment.TickCount;

            onReaderOperationModeChanged(mode, parameters);

            ATLog.i(TAG, LEVEL, "EVENT. onOperationModeChanged({0})", mode.toString());
        }

        public void onBatteryState(int batteryState, object parameters)
        {
            // Called both by the device and by BackgroundProc; for example, with mCheckInterval at
            // 3000 a report at tick 10000 delays the next poll until TickCount passes 13000.
            mFailCount = 0;
            mLastTime = Environment.TickCount;

            onReaderBatteryState(batteryState, parameters);

            ATLog.i(TAG, LEVEL, "EVENT. onBatteryState({0})", batteryState);
        }

        public void onKeyEvent(byte keyCode, byte keyState)
        {
            // Key events are logged and dropped; initReader calls setKeyAction(0) during setup.
            ATLog.i(TAG, LEVEL, "Not supported");
        }

        public void onEvent(int sub, byte[] data)
        {
            // The four RFID sub-codes go to the UHF module and barcode values to the barcode
            // module; events for a module that was not allocated, and any other sub-code, are
            // dropped, and nothing is routed to an HF module.
            switch (sub)
            {
                case Constant.EVENT_ACCESS_RESULT:
                case Constant.EVENT_STORED_TAG_VALUE:
                case Constant.EVENT_TAG_VALUE:
                case Constant.EVENT_POWER_GAIN_CHANGED:
                    if (mRfidUhf != null)
                        mRfidUhf.PumpEvent(sub, data);
                    break;

                case Constant.EVENT_BARCODE_VALUE:
                    if (mBarcode != null)
                        mBarcode.PumpEvent(sub, data);
                    break;
            }
        }

        public sealed override bool initReader()
        {
            // Order matters: the version is read and stored, key action is set, module info is
            // loaded, then UHF (falling back to HF) and 2D barcode (falling back to 1D) are probed
            // and allocated, each allocated module is initialized, and the battery level is
            // cached. Any failure returns false, which makes onStateChanged disconnect.
            lock (this)
            {
                ATDeviceATx88 device = (ATDeviceATx88)mDevice;

                int moduleValues = 0;

                mVersion = mDevice.getVersion();
                // A null or empty version counts as no device answer and stops setup before any
                // other command is sent.
                if (string.IsNullOrEmpty(mVersion))
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to unknown firmware version");
                    return false;
                }

                ATLog.i(TAG, LEVEL, "INFO. Version : [{0}]", mVersion);
                // The version is stored in the shared Version class before the module work;
                // onStateChanged calls Version.isValidDevice only after this method returns true.
                Version.setVersion(mVersion);

                try { device.setKeyAction(0); }
                catch (ATException ex)
                {
                    ATLog.e(TAG, ex, "ERROR. initReader() - Failed to disable key action");
                    return false;
                }

                try { device.initModuleInfo(); }
                catch (ATException ex)
                {
                    ATLog.e(TAG, ex, "ERROR. initReader() - Failed to initialize device option");
                    return false;
                }

                try { moduleValues = device.getModuleInfo(DeviceOptionType.RFID_UHF); }
                catch (ATException ex)
                {
                    ATLog.e(TAG, ex, "ERROR. initReader() - Failed to get RFID UHF module");
                    return false;
                }

                // A UHF value of 0 triggers the HF query, and its result goes through the same
                // allocateRfid switch; for example, UHF 0 and HF 4 reach case 4.
                if (moduleValues == 0)
                {
                    try { moduleValues = device.getModuleInfo(DeviceOptionType.RFID_HF); }
                    catch (ATException ex)
                    {
                        ATLog.e(TAG, ex, "ERROR. initReader() - Failed to get RFID HF module");
                        return false;
                    }
                }

                // When both queries return 0, allocateRfid falls to its default case and leaves
                // mRfidUhf null.
                allocateRfid(moduleValues);

                try { moduleValues = device.getModuleInfo(DeviceOptionType.Barcode2D); }
                catch (ATException ex)
                {
                    ATLog.e(TAG, ex, "ERROR. initReader() - Failed to get 2D barcode");
                    return false;
                }

                // Same fallback for barcodes; 0 from both queries reaches the default case of
                // allocateBarcode and leaves mBarcode null, so the barcode init step below is
                // skipped.
                if (moduleValues == 0)
                {
                    try { moduleValues = device.getModuleInfo(DeviceOptionType.Barcode1D); }
                    catch (ATException ex)
                    {
                        ATLog.e(TAG, ex, "ERROR. initReader() - Failed to get 1D barcode");
                        return false;
                    }
                }

                allocateBarcode(moduleValues);

                // Modules are initialized in barcode, HF, UHF order; a null module is skipped, and
                // the first failure aborts the setup.
                if (mBarcode != null && !mBarcode.initMoudle())
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize barcode module");
                    return false;
                }

                if (mRfidHf != null && !mRfidHf.initMoudle())
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize rfid hf module");
                    return false;
                }

                if (mRfidUhf != null && !mRfidUhf.initMoudle())
                {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize rfid uhf module");
                    return false;
                }

                // This reading becomes the baseline that BackgroundProc compares its polls
                // against.
                try { mBatteryState = device.getBatteryRemains(); }
                catch (ATException ex)
                {
                    ATLog.e(TAG, ex, "ERROR. initReader() - Failed to get battery state");
                    return false;
                }

                ATLog.i(TAG, LEVEL, "INFO. Battery State : [{0}]", mBatteryState);
                return true;
            }
        }

        public sealed override NotifyMethod getAlertNotify()
        {
            NotifyMethod method = null;

            assertAction();

            lock (mDevice)
            {
                try
                {
                    // The device returns a raw bit value, which NotifyMethod wraps.
                    method = new NotifyMethod(((ATDeviceATx88)mDevice).getAlertNotify());
                    // The BEEP bit is always reported as off, whatever the device returns.
                    method.setMethods(NotifyMethod.BEEP, false);                    
                }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, ex, "ERROR. getAlertNotify() - Failed to get alert notify [{0}]", ex.getCode());
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getAlertNotify() - [{0}]", method);
            return method;
        }

        public sealed override NotifyMethod getButtonNotify()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override NotifyTimeType getButtonNotifyTime()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override void setAlertNotify(NotifyMethod method)
        {
            assertAction();

            lock (mDevice)
            {
                // The whole NotifyMethod is sent as its getValue() bits; a null method throws
                // NullReferenceException, which is not an ATException and so skips the error
                // bookkeeping.
                try { ((ATDeviceATx88)mDevice).setAlertNotify(method.getValue()); }
                catch (ATException ex)
                {
                    mLastError = ex.getCode();
                    checkError();
                    ATLog.e(TAG, ex, "ERROR. setAlertNotify([{0}]) - Failed to set alert notify [{1}]", method, ex.getCode());
                    throw ex;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setAlertNotify([{0}])", method);
        }

        public sealed override void setButtonNotify(NotifyMethod method)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override void setButtonNotifyTime(NotifyTimeType time)
        {
            throw new ATException(ResultCode.NotSupported);
        }
        #endregion

        #region AllocateReader
        /// <summary>
        /// RFID UHF 리더기 할당
        /// </summary>
        /// <param name="value"></param>
        private void allocateRfid(int value)
        {
            // Each recognized UHF value builds an ATRfidUhfATD of the matching ModuleRfidUhfType
            // with this reader as owner; value 5 and unrecognized values set mRfidUhf to null.
            switch (value)
            {
                case 1: // Impinj
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.I900MA, this);
                    break;
                case 5:
                    mRfidUhf = null;
                    break;
                case 2: // Alien
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.I2000MI, this);
                    break;
                case 3: // Impinj & Alien
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.AT6EM, this);
                    break;
                case 4:
                    mRfidHf = null;
                    break;
                case 6: // MODULE_TYPE_ULTRALOW
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.ATR2000S, this);
                    break;
                default:
                    mRfidUhf = null;
                    break;
            }

            ATLog.i(TAG, LEVEL, "INFO. allocateRfidUhf({0})", value);
        }
        /// <summary>
        /// 바코드 리더기 할당
        /// </summary>
        /// <param name="value"></param>
        private void allocateBarcode(int value)
        {
            // Values 13 and 14 both give ATBarcodeSsiSE965, 11 and 12 give their own classes, and
            // any other value, including 0 when no barcode was found, leaves mBarcode null.
            switch (value)
            {
                case 14: // MODULE_TYPE_2D_SE965_IP65
                    mBarcode = new ATBarcodeSsiSE965(this);
                    break;
                case 13: // SE965
                    mBarcode = new ATBarcodeSsiSE965(this);
                    break;
                case 11: // SE4710
                    mBarcode = new ATBarcodeSsiSE4710(this);
                    break;
                case 12: // N36XX
                    mBarcode = new ATBarcodeSpcN36XX(this);
                    break;
                default:
                    mBarcode = null;
                    break;
            }

            ATLog.i(TAG, LEVEL, "INFO. allocateBarcode({0})", value);
        }
        /// <summary>
        /// 리더 상태 확인
        /// </summary>
        protected void assertAction()
        {
            // A missing device gives InvalidModule, and any action state other than Stop gives
            // InOperation; both record mLastError and throw, so callers reach the device lock only
            // when the reader is idle.
            if (mDevice == null)
            {
                mLastError = ResultCode.InvalidModule;
                ATLog.e(TAG, "ERROR. assertAction() - Failed to invalid module object");
                throw new ATException(ResultCode.InvalidModule);
            }

            if (mAction != ActionState.Stop)
            {
                mLastError = ResultCode.InOperation;
                ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation");
                throw new ATException(mLastError);
            }
        }
        #endregion

        #region BackgroundProc
        private void DisconnectCallback(object obj)
        {
            ATLog.e(TAG, "ERROR. try to disconnect.");
            mDevice.stop();
        }

        /// <summary>
        /// Keep-alive loop. While idle, once more than mCheckInterval milliseconds have passed
        /// since the last activity, it reads the battery level under the device lock; otherwise it
        /// sleeps CHECK_INTERVAL. Int subtraction of TickCount values stays correct across
        /// wrap-around in unchecked arithmetic.
        /// </summary>
        private void BackgroundProc()
        {
            bool isFirstSend = true;

            ATLog.i(TAG, LEVEL, "+++ INFO. BackgroundProc");

            // The cast is done once, and this device reference is kept for the whole run of the
            // loop.
            ATDeviceATx88 device = (ATDeviceATx88)mDevice;

            while (mIsThreadAlive)
            {
                if (mAction == ActionState.Stop)
                {
                    if (Environment.TickCount - mLastTime > mCheckInterval)
                    {
                        try
                        {
                            int batteryState;
                            lock (mDevice)
                            {
                                batteryState = device.getBatteryRemains();
                            }

                            // isFirstSend forces one report on the first successful read after
                            // connect, so listeners get a battery level even when it equals the
                            // value read in initReader.
                            if (batteryState != mBatteryState || isFirstSend)
                            {
                                isFirstSend = false;
                                mBatteryState = batteryState;
                                onBatteryState(mBatteryState, null);
                            }
                        }
                        catch (ATException ex)
                        {
                            // A failed read is recorded and logged but does not end the loop; the
                            // next pass tries again.
                            mLastError = ex.getCode();
                            checkError();
                            ATLog.e(TAG, ex, "ERROR. mBackground.run() - Failed to get battery state [{0}]", mLastError.toString());
                        }

                        // resetError runs on both paths, including right after checkError has
                        // handled a failure.
                        resetError();
                    }
                    else
                        SysUtil.sleep(CHECK_INTERVAL);
                }
                else
                    SysUtil.sleep(CHECK_INTERVAL);
            }

            ATLog.i(TAG, LEVEL, "--- INFO. BackgroundProc");
        }
        #endregion
    }
}
