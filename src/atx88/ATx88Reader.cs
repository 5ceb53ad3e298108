/*
 * Drives one ATx88 reader through an ATDeviceATx88 object that sends the commands and passes
 * device events back to this class. Most public operations follow one pattern: assertAction checks
 * that a device exists and nothing is running, the call runs while holding the mDevice lock, and
 * the outcome is stored in mLastError through checkError or resetError. Device callbacks reset the
 * fail counter and the activity timer, then forward to the base reader's listeners. On Connected,
 * the firmware modules are found and built, and then a background keep-alive thread starts polling
 * the battery while no action is running. On Disconnected, that thread is stopped and joined.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using com.draderio.lib.atx88.device;
using com.draderio.lib.atx88.types;
using com.draderio.lib.device;
using com.draderio.lib.diagnostics;
using com.draderio.lib.module.barcode;
using com.draderio.lib.module.barcode.ssi;
using com.draderio.lib.module.barcode.spc;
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

namespace com.draderio.lib.atx88 {
    /// <summary>
    /// Reader base class for ATx88 hardware, and also the listener that ATDeviceATx88 calls for
    /// connection, action, key, battery and raw module events.
    /// </summary>
    public abstract class ATx88Reader : ATEAReader, ATDeviceATx88.IDeviceEventListener {
        /// <summary>
        /// Number of units passed to SysUtil.sleep on each idle pass of the keep-alive loop.
        /// </summary>
        private static readonly int CHECK_INTERVAL = 200;

        private static readonly string PASSWORD_FORMAT = "*AT!{0}#";

        /// <summary>
        /// Keep-alive thread running BackgroundProc; it is created on Connected and set back to
        /// null after the join on Disconnected.
        /// </summary>
        private Thread mKeepAliveThread;

        /// <summary>
        /// Loop flag read by BackgroundProc; it is set to true just before the thread starts and to
        /// false on Disconnected to end the loop.
        /// </summary>
        private bool mIsThreadAlive;

        /// <summary>
        /// Last battery reading. It is a percentage when Version.IsSupportLifePercentage is true
        /// and the raw remains value otherwise, and it is written by initReader and the keep-alive
        /// thread.
        /// </summary>
        private int mBatteryState;

        /// <summary>
        /// Creates the device wrapper with this reader as its event listener; no thread runs until
        /// a Connected event arrives.
        /// </summary>
        public ATx88Reader(ATransport transport) : base(transport) {
            TAG = typeof(ATx88Reader).Name;
            mDevice = new ATDeviceATx88(transport, this);
            mIsThreadAlive = false;
            mKeepAliveThread = null;
            mBatteryState = 0;
        }

        /// <summary>
        /// Same setup as the other constructor, with a session id passed on to the base reader.
        /// </summary>
        public ATx88Reader(int sessionId, ATransport transport) : base(sessionId, transport) {
            TAG = typeof(ATx88Reader).Name;
            mDevice = new ATDeviceATx88(transport, this);
            mIsThreadAlive = false;
            mKeepAliveThread = null;
            mBatteryState = 0;
        }

        /// <summary>
        /// Disconnects before the base teardown, so the Disconnected path can stop the keep-alive
        /// thread and the device first.
        /// </summary>
        public void destroy() {
            if (mDevice == null) {
                mLastError = ResultCode.InvalidModule;
                ATLog.e(TAG, "ERROR. destroy() - Failed to invalid module object");
            } else {
                disconnect();
                ATLog.i(TAG, LEVEL, "INFO. destroy()");
                base.destroy();
            }
        }

        /// <summary>
        /// The base wake-up runs first, and then the connection is restored from the saved state.
        /// </summary>
        public void wakeUp() {
            base.wakeUp();
            OnWakeUp();
            ATLog.i(TAG, LEVEL, "INFO. wakeUp()");
        }

        public void wakeUp(IATEAReaderEventListener listener) {
            base.wakeUp(listener);
            OnWakeUp();
            ATLog.i(TAG, LEVEL, "INFO. wakeUp()");
        }

        /// <summary>
        /// The base sleep runs first, and then OnSleep disconnects, which also stops the keep-alive
        /// thread through onStateChanged.
        /// </summary>
        public void sleep() {
            base.sleep();
            OnSleep();
            ATLog.i(TAG, LEVEL, "INFO. sleep()");
        }

        public void sleep(IATEAReaderEventListener listener) {
            base.sleep(listener);
            OnSleep();
            ATLog.i(TAG, LEVEL, "INFO. sleep()");
        }

        /// <summary>
        /// Restores the link that existed before sleep: a saved Listen state calls listen(), a
        /// saved Connecting or Connected state calls connect(), and any other state leaves the
        /// reader idle.
        /// </summary>
        private void OnWakeUp() {
            if (mDevice == null) {
                mLastError = ResultCode.InvalidModule;
                ATLog.e(TAG, "ERROR. OnWakeUp() - Failed to invalid module object");
            } else {
                // When connect() fails, mLastError becomes ConnectFail and the method returns
                // before the info log, so callers see the error only through mLastError.
                ConnectState backupState = getBackupState();
                if (backupState == ConnectState.Listen) {
                    listen();
                } else if (((backupState == ConnectState.Connecting || backupState == ConnectState.Connected) &&
                            !connect())) {
                    mLastError = ResultCode.ConnectFail;
                    ATLog.e(TAG, "ERROR. OnWakeUp() - Failed to reconnect");
                    return;
                }
                ATLog.i(TAG, LEVEL, "INFO. OnWakeUp()");
            }
        }

        /// <summary>
        /// Sleep always drops the link; OnWakeUp later uses the saved state to decide whether to
        /// reconnect.
        /// </summary>
        private void OnSleep() {
            if (mDevice == null) {
                mLastError = ResultCode.InvalidModule;
                ATLog.e(TAG, "ERROR. OnSleep() - Failed to invalid module object");
            } else {
                disconnect();
                ATLog.i(TAG, LEVEL, "INFO. OnSleep()");
            }
        }

        /// <summary>
        /// Errors are returned as a ResultCode rather than thrown, so an ATException from
        /// assertAction is caught and its code passed back.
        /// </summary>
        public sealed override ResultCode reset() {
            try {
                assertAction();
            } catch (ATException e) {
                mLastError = e.getCode();
                checkError();
                ATLog.e(TAG, "ERROR. reset() - Failed to assert action");
                return mLastError;
            }

            // The mDevice lock serialises this command with every other device call, the
            // keep-alive battery poll included.
            lock (mDevice) {
                if ((mLastError = ((ATDeviceATx88) mDevice).reset()) != ResultCode.NoError) {
                    checkError();
                    ATLog.e(TAG, "ERROR. reset() - Failed to start reset");
                    return mLastError;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. reset()");
                return ResultCode.NoError;
            }
        }

        /// <summary>
        /// Asks the device to restore its default parameters and follows the same return-code
        /// pattern as reset().
        /// </summary>
        public sealed override ResultCode defaultParameter() {
            try {
                assertAction();
            } catch (ATException e) {
                mLastError = e.getCode();
                checkError();
                ATLog.e(TAG, "ERROR. defaultParameter() - Failed to assert action");
                return mLastError;
            }

            lock (mDevice) {
                if ((mLastError = ((ATDeviceATx88) mDevice).resetParams()) != ResultCode.NoError) {
                    checkError();
                    ATLog.e(TAG, "ERROR. defaultParameter() - Failed to start default parameters");
                    return mLastError;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. defaultParameter()");
                return ResultCode.NoError;
            }
        }

        /// <summary>
        /// Starts reading the tags stored on the device. NoError only means the command started;
        /// completion comes through onActionChanged, which updates mAction.
        /// </summary>
        public sealed override ResultCode loadStoredData() {
            try {
                assertAction();
            } catch (ATException e) {
                mLastError = e.getCode();
                checkError();
                ATLog.e(TAG, "ERROR. loadStoredTags() - Failed to assert action");
                return mLastError;
            }

            lock (mDevice) {
                // mAction is set before the command is sent, so any assertAction call made while
                // the load runs fails with InOperation.
                mAction = ActionState.LoadStoredData;
                // If the command fails to start, mAction goes back to Stop, so later commands are
                // not blocked by a load that never began.
                if ((mLastError = ((ATDeviceATx88) mDevice).loadStoredTag()) != ResultCode.NoError) {
                    mAction = ActionState.Stop;
                    checkError();
                    ATLog.e(TAG, "ERROR. loadStoredTags() - Failed to start load stored data");
                    return mLastError;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. loadStoredData()");
                return ResultCode.NoError;
            }
        }

        /// <summary>
        /// Starts writing datas to device storage. A null list is still passed to the device, and
        /// the log lines print 0 for its count.
        /// </summary>
        public sealed override ResultCode saveStoredData(StoredDataList datas) {
            try {
                assertAction();
            } catch (ATException e) {
                mLastError = e.getCode();
                checkError();
                ATLog.e(TAG, "ERROR. saveStoredData({0}) - Failed to assert action",
                    datas == null ? 0 : datas.Count());
                return mLastError;
            }

            lock (mDevice) {
                // As with loading, the action state is claimed before the send and goes back to
                // Stop if the start fails.
                mAction = ActionState.SaveStoredData;
                if ((mLastError = ((ATDeviceATx88) mDevice).saveStoredTag(datas)) !=
                    ResultCode.NoError) {
                    mAction = ActionState.Stop;
                    checkError();
                    ATLog.e(TAG, "ERROR. saveStoredData({0}) - Failed to start save stored data",
                        datas == null ? 0 : datas.Count);
                    return mLastError;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. saveStoredData({0})",
                    datas == null ? 0 : datas.Count());
                return ResultCode.NoError;
            }
        }

        /// <summary>
        /// Starts clearing all stored data on the device; mAction stays at RemoveAllStoredData
        /// until onActionChanged reports a new action.
        /// </summary>
        public sealed override ResultCode removeAllStoreadData() {
            try {
                assertAction();
            } catch (ATException e) {
                mLastError = e.getCode();
                checkError();
                ATLog.e(TAG, "ERROR. removeAllStoreadData() - Failed to assert action");
                return mLastError;
            }

            lock (mDevice) {
                mAction = ActionState.RemoveAllStoredData;
                if ((mLastError = ((ATDeviceATx88) mDevice).removeAllStoredTag()) !=
                    ResultCode.NoError) {
                    mAction = ActionState.Stop;
                    checkError();
                    ATLog.e(TAG, "ERROR. removeAllStoreadData() - Failed to start remove all stored data");
                    return mLastError;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. removeAllStoreadData()");
                return ResultCode.NoError;
            }
        }

        /// <summary>
        /// Getters and setters throw ATException rather than returning a code. assertAction throws
        /// directly, and device errors are logged, stored in mLastError and rethrown.
        /// </summary>
        public sealed override BuzzerState getBuzzer() {
            BuzzerState state = BuzzerState.Low;

            assertAction();
            lock (mDevice) {
                try {
                    // The device returns an integer, which EnumExtension.valueOf maps to a
                    // BuzzerState; the Low default is used only when no exception occurs and still
                    // holds that value.
                    state = (BuzzerState) EnumExtension.valueOf(typeof(BuzzerState),
                        ((ATDeviceATx88) mDevice).getBuzzer());
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, "ERROR. getBuzzer() - Failed to get buzzer [{0}]", mLastError);
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getBuzzer() - [{0}]", state);
            return state;
        }

        /// <summary>
        /// Sends the enum's integer value to the device unchanged.
        /// </summary>
        public sealed override void setBuzzer(BuzzerState state) {
            assertAction();
            lock (mDevice) {
                try {
                    ((ATDeviceATx88) mDevice).setBuzzer((int) state);
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, "ERROR. setBuzzer({0}) - Failed to set buzzer [{1}]", state,
                        mLastError);
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setBuzzer({0})", state);
        }

        /// <summary>
        /// Any positive value from the device counts as enabled.
        /// </summary>
        public sealed override bool getUseActionKey() {
            bool enabled = false;

            assertAction();
            lock (mDevice) {
                try {
                    enabled = ((ATDeviceATx88) mDevice).getKeyAction() > 0;
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getUseActionKey() - Failed to get use action key [{0}]",
                        mLastError);
                    throw e;
                }
                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getUseActionKey() - [{0}]", enabled);
            return enabled;
        }

        /// <summary>
        /// true is sent as 1 and false as 0. initReader sends 0 on each connect, so the key action
        /// is off after every reconnect.
        /// </summary>
        public sealed override void setUseActionKey(bool enabled) {
            assertAction();
            lock (mDevice) {
                try {
                    ((ATDeviceATx88) mDevice).setKeyAction(enabled ? 1 : 0);
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e,
                        "ERROR. setUseActionKey({0}) - Failed to set use action key [{1}]", enabled,
                        mLastError);
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setUseActionKey({0})", enabled);
        }

        /// <summary>
        /// Converts the cached percentage into a level from 0 to 4, for example 80 gives 4, 60
        /// gives 3, 30 gives 2, 10 gives 1, and 0 or below gives 0. Without percentage support the
        /// cached raw value is returned as is. The device is not queried here.
        /// </summary>
        public sealed override int getBatteryState() {
            var state = 0;
            // Each bound is inclusive at the top, so 75 gives 3 and 25 gives 1.
            if (Version.IsSupportLifePercentage) {
                if (mBatteryState > 75) {
                    state = 4;
                } else if (mBatteryState > 50 && mBatteryState <= 75) {
                    state = 3;
                } else if (mBatteryState > 25 && mBatteryState <= 50) {
                    state = 2;
                } else if (mBatteryState > 0 && mBatteryState <= 25) {
                    state = 1;
                } else {
                    state = 0;
                }
            } else {
                // Without percentage support, mBatteryState holds the result of getBatteryRemains.
                state = mBatteryState;
            }

            ATLog.i(TAG, LEVEL, "INFO. getBatteryState() - [{0}]", state);
            return state;
        }

        /// <summary>
        /// Returns -1 when the firmware lacks percentage support; otherwise it returns the value
        /// last cached by initReader or the keep-alive thread.
        /// </summary>
        public sealed override int getBatteryPercentage() {
            if (Version.IsSupportLifePercentage == false) {
                ATLog.e(TAG, "ERROR. getBatteryPercentage() - Not supported. [{0:X8}]",
                    Version.getFullVersion());
                return -1;
            }

            ATLog.i(TAG, LEVEL, "INFO. getBatteryPercentage() - [{0}]", mBatteryState);
            return mBatteryState;
        }

        /// <summary>
        /// UHFAndroid devices are rejected with InvalidParameter before the device is asked.
        /// </summary>
        public int getDisplayOffTime() {
            var time = 0;

            assertAction();
            lock (mDevice) {
                try {
                    // This exception is thrown inside the try block, so the catch below also
                    // handles it: checkError runs and a second error is logged before the rethrow.
                    if (getDeviceType() == DeviceType.UHFAndroid) {
                        var exception = new ATException(ResultCode.InvalidParameter);
                        mLastError = exception.getCode();
                        ATLog.e(TAG, exception, "ERROR. getDisplayOffTime() - Failed to get display off time [{0}]",
                            mLastError);
                        throw exception;
                    }

                    time = ((ATDeviceATx88) mDevice).getDisplayOffTime();
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getDisplayOffTime() - Failed to get display off time [{0}]",
                        mLastError);
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getDisplayOffTime() - [{0}]", time);
            return time;
        }

        /// <summary>
        /// Has the same UHFAndroid rejection as the getter; other devices receive the value
        /// unchanged.
        /// </summary>
        public void setDisplayOffTime(int time) {
            assertAction();
            lock (mDevice) {
                try {
                    if (getDeviceType() == DeviceType.UHFAndroid) {
                        var exception = new ATException(ResultCode.InvalidParameter);
                        mLastError = exception.getCode();
                        ATLog.e(TAG, exception, "ERROR. getDisplayOffTime() - Failed to get display off time [{0}]",
                            mLastError);
                        throw exception;
                    }

                    ((ATDeviceATx88) mDevice).setDisplayOffTime(time);
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. setDisplayOffTime({0}) - Failed to set display off time [{1}]",
                        time, mLastError);
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setDisplayOffTime({0})", time);
        }

        /// <summary>
        /// Reads the auto-off time as an integer, with no range check in this class.
        /// </summary>
        public sealed override int getAutoOffTime() {
            var time = 0;

            assertAction();
            lock (mDevice) {
                try {
                    time = ((ATDeviceATx88) mDevice).getAutoOffTime();
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getAutoOffTime() - Failed to get auto off time [{0}]",
                        mLastError);
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getAutoOffTime() - [{0}]", time);
            return time;
        }

        /// <summary>
        /// Passes time to the device unchanged; any range check is left to the device.
        /// </summary>
        public sealed override void setAutoOffTime(int time) {
            assertAction();
            lock (mDevice) {
                try {
                    ((ATDeviceATx88) mDevice).setAutoOffTime(time);
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. setAutoOffTime({0}) - Failed to set auto off time [{1}]",
                        time, mLastError);
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setAutoOffTime({0})", time);
        }

        /// <summary>
        /// The device integer is mapped to OperationMode by EnumExtension.valueOf; Normal is only
        /// the initial value.
        /// </summary>
        public sealed override OperationMode getOperationMode() {
            OperationMode mode = OperationMode.Normal;

            assertAction();
            lock (mDevice) {
                try {
                    mode = (OperationMode) EnumExtension.valueOf(typeof(OperationMode),
                        ((ATDeviceATx88) mDevice).getOperationMode());
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getOperationMode() - Failed to get operation mode [{0}]",
                        mLastError);
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getOperationMode() - [{0}]", mode);
            return mode;
        }

        /// <summary>
        /// Checks that the target mode is possible before anything is sent to the device.
        /// </summary>
        public sealed override void setOperationMode(OperationMode mode) {
            assertAction();
            // Barcode mode needs a barcode module and Normal mode needs a UHF module. Both checks
            // throw InvalidModule without updating mLastError.
            if (mode == OperationMode.Barcode && mBarcode == null) {
                throw new ATException(ResultCode.InvalidModule);
            }

            if (mode == OperationMode.Normal && mRfidUhf == null) {
                throw new ATException(ResultCode.InvalidModule);
            }

            // HF mode is accepted only when the device type is UHFAndroid; other types get
            // InvalidParameter.
            if (mode == OperationMode.HF && getDeviceType() != DeviceType.UHFAndroid) {
                throw new ATException(ResultCode.InvalidParameter);
            }


            lock (mDevice) {
                try {
                    ((ATDeviceATx88) mDevice).setOperationMode((int) mode);
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. setOperationMode({0}) - Failed to set operation mode [{1}]",
                        mode, mLastError);
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setOperationMode({0})", mode);
        }

        /// <summary>
        /// The device clock is read as text and parsed here. UHFAndroid devices are rejected.
        /// </summary>
        public sealed override DateTime getTime() {
            // A fixed culture is used so that parsing does not depend on the host's regional
            // settings.
            IFormatProvider format = new CultureInfo("ko-KR", false);

            assertAction();
            string text = "";
            DateTime time;
            lock (mDevice) {
                try {
                    if (getDeviceType() == DeviceType.UHFAndroid) {
                        var exception = new ATException(ResultCode.InvalidParameter);
                        mLastError = exception.getCode();
                        ATLog.e(TAG, exception, "ERROR. getTime() - Failed to get time [{0}]", EnumExtension.toString(mLastError));
                        throw exception;
                    }

                    text = ((ATDeviceATx88) mDevice).getTime();
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getTime() - Failed to get time [{0}]", mLastError);
                    throw e;
                }

                // The text must be exactly 14 digits: a four-digit year, then two digits each for
                // month, day, hour, minute and second. Any other text becomes InvalidResponse, and
                // resetError is skipped.
                try {
                    time = DateTime.ParseExact(text, "yyyyMMddHHmmss", format);
                } catch (Exception ex) {
                    mLastError = ResultCode.InvalidResponse;
                    ATLog.e(TAG, ex, "ERROR. getTime() - Failed to invalid response date [{0}]", text);
                    throw new ATException(mLastError);
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getTime() - [{0}]", time.ToString("yyyy-MM-dd HH:mm:ss"));
            return time;
        }

        /// <summary>
        /// Sends the time in the same 14-digit yyyyMMddHHmmss layout that getTime parses, so a
        /// value written here reads back at one-second precision.
        /// </summary>
        public sealed override void setTime(DateTime time) {
            assertAction();
            lock (mDevice) {
                try {
                    if (getDeviceType() == DeviceType.UHFAndroid) {
                        var exception = new ATException(ResultCode.InvalidParameter);
                        mLastError = exception.getCode();
                        ATLog.e(TAG, exception, "ERROR. setTime({0}) - Failed to set time [{1}]",
                            time.ToString("yyyy-MM-dd HH:mm:ss"), EnumExtension.toString(mLastError));
                        throw exception;
                    }

                    ((ATDeviceATx88) mDevice).setTime(time.ToString("yyyyMMddHHmmss"));
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. setTime({0}) - Failed to set time [{1}]",
                        time.ToString("yyyy-MM-dd HH:mm:ss"), EnumExtension.toString(mLastError));
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setTime({0})", time.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>
        /// Returns the device's serial number text as is.
        /// </summary>
        public sealed override string getSerialNo() {
            string serialNo = "";

            assertAction();
            lock (mDevice) {
                try {
                    serialNo = ((ATDeviceATx88) mDevice).getSerialNo();
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getSerialNo() - Failed to get serial no [{0}]",
                        EnumExtension.toString(mLastError));
                    throw e;
                }

                resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSerialNo() - [{0}]", serialNo);
            return serialNo;
        }

        /// <summary>
        /// The password is compared with SERIAL_NO_PWD before the lock is taken. A mismatch throws
        /// InvalidPassword without touching the device or mLastError.
        /// </summary>
        public sealed override void setSerialNo(string serialNo, string password) {
            assertAction();
            if (SERIAL_NO_PWD.Equals(password) == false) {
                ATLog.e(TAG, "ERROR. invalid password");
                throw new ATException(ResultCode.InvalidPassword);
            }

            lock (mDevice) {
                try {
                    ((ATDeviceATx88) mDevice).setSerialNo(serialNo);
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. setSerialNo([{0}]) - Failed to set serial no [{1}]",
                        serialNo, EnumExtension.toString(mLastError));
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSerialNo([{0}])", serialNo);
        }

        /// <summary>
        /// The count is read and logged while the lock is held, so no other device command runs in
        /// between.
        /// </summary>
        public sealed override int getStoredTagCount() {
            assertAction();
            lock (mDevice) {
                int count = 0;
                try {
                    count = ((ATDeviceATx88) mDevice).getStoredDataCount();
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getStoreadTagCount() - Failed to get stored tag count [{0}]",
                        EnumExtension.toString(mLastError));
                    throw e;
                }
                resetError();

                ATLog.i(TAG, LEVEL, "INFO. getStoreadTagCount() - [{0}]", count);
                return count;
            }
        }

        /// <summary>
        /// Any positive device value means auto-save is on.
        /// </summary>
        public bool getAutoSaveMode() {
            assertAction();
            lock (mDevice) {
                var mode = false;
                try {
                    mode = ((ATDeviceATx88) mDevice).getAutoSaveMode() > 0;
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getAutoSaveMode() - Failed to get auto save mode [{0}]",
                        EnumExtension.toString(mLastError));
                    throw e;
                }
                resetError();

                ATLog.i(TAG, LEVEL, "INFO. getAutoSaveMode() - [{0}]", mode);
                return mode;
            }
        }

        /// <summary>
        /// true is written as 1 and false as 0.
        /// </summary>
        public void setAutoSaveMode(bool enabled) {
            assertAction();
            lock (mDevice) {
                try {
                    ((ATDeviceATx88) mDevice).setAutoSaveMode(enabled ? 1 : 0);
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. setAutoSaveMode({0}) - Failed to set auto svae mode [{1}]",
                        enabled, EnumExtension.toString(mLastError));
                    throw e;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. setAutoSaveMode({0})", enabled);
            }
        }

        /// <summary>
        /// Any positive device value means stored mode is on.
        /// </summary>
        public sealed override bool getStoredMode() {
            assertAction();
            lock (mDevice) {
                var mode = false;
                try {
                    mode = ((ATDeviceATx88) mDevice).getStoredMode() > 0;
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. getStoredMode() - Failed to get stored mdoe [{0}]",
                        EnumExtension.toString(mLastError));
                    throw e;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. getStoredMode() - [{0}]", mode);
                return mode;
            }
        }

        /// <summary>
        /// true is written as 1 and false as 0, following the same lock and error pattern as the
        /// other setters.
        /// </summary>
        public sealed override void setStoredMode(bool enabled) {
            assertAction();
            lock (mDevice) {
                try {
                    ((ATDeviceATx88) mDevice).setStoredMode(enabled ? 1 : 0);
                } catch (ATException e) {
                    mLastError = e.getCode();
                    checkError();
                    ATLog.e(TAG, e, "ERROR. setStoredMode({0}) - Failed to set stored mode [{1}]",
                        enabled, EnumExtension.toString(mLastError));
                    throw e;
                }

                resetError();
                ATLog.i(TAG, LEVEL, "INFO. setStoredMode({0})", enabled);
            }
        }

        /// <summary>
        /// Handles connection changes before the base listeners are told. On Connected it starts
        /// the device, builds the modules and starts the keep-alive thread. On Disconnected it
        /// stops that thread and the device.
        /// </summary>
        public sealed override void onStateChanged(ConnectState state, object parameters) {
            switch (state) {
                // Each step needs the one before it. The device must be started before initReader
                // can query it, and the version set by initReader is what isValidDevice checks.
                case ConnectState.Connected:
                    if (mDevice.start() == false) {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Failed to start module", EnumExtension.toString(state));
                        disconnect();
                        return;
                    }
                    // On any failure the method disconnects and returns early, so base listeners
                    // are never sent this Connected event.
                    if (initReader() == false) {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Failed to initialize reader", EnumExtension.toString(state));
                        disconnect();
                        return;
                    }
                    if (Version.isValidDevice(TAG) == false) {
                        ATLog.e(TAG, "ERROR. onStateChnaged({0}) - Invalid device", EnumExtension.toString(state));
                        disconnect();
                        return;
                    }

                    // Resetting the fail count and timer here means the first timed battery poll
                    // waits for a full check interval.
                    mFailCount = 0;
                    mLastTime = Environment.TickCount;

                    // A background thread does not keep the process alive if the application exits
                    // while still connected.
                    mKeepAliveThread = new Thread(BackgroundProc);
                    mKeepAliveThread.IsBackground = true;
                    mIsThreadAlive = true;
                    mKeepAliveThread.Start();

                    break;
                // The flag is cleared before the join, so the loop can reach its exit check and
                // the join can return.
                case ConnectState.Disconnected:
                    mIsThreadAlive = false;
                    if (mKeepAliveThread != null) {
                        if (mKeepAliveThread.IsAlive) {
                            try {
                                mKeepAliveThread.Join();
                            } catch (Exception) {
                                // Do nothing
                            }
                        }
                    }

                    // Setting mAction to Stop after a disconnect lets assertAction accept commands
                    // on the next connection.
                    mKeepAliveThread = null;
                    mDevice.stop();
                    mAction = ActionState.Stop;
                    break;
            }

            // Base listeners are notified after the local handling for every state; for Connected
            // this happens only when all the checks passed.
            onReaderStateChanged(state, parameters);

            ATLog.i(TAG, LEVEL, "EVENT. onStateChanged({0})", EnumExtension.toString(state));
        }

        /// <summary>
        /// Work item queued after a firmware update ends, so the UHF module is reinitialised off
        /// the event thread.
        /// </summary>
        private void InitModuleProc(object obj) {
            mRfidUhf.initMoudle();
        }

        /// <summary>
        /// Translates a device action into an ActionState and notifies listeners. Receiving Stop is
        /// what clears the busy state set by the stored-data commands.
        /// </summary>
        public void onActionChanged(ResultCode code, ActionType action, object parameters) {
            mFailCount = 0;
            mLastTime = Environment.TickCount;
            mAction = ActionUtil.getAction(action);
            // A change from the firmware-update action to Stop is spotted by comparing against
            // mLastAction before that field is overwritten.
            if (mAction == ActionState.Stop && mLastAction == ActionState.UNDER_UPDATE_FIRMWARE) {
                ThreadPool.QueueUserWorkItem(InitModuleProc);
            }
            onReaderActionChanged(code, mAction, parameters);
            // The new action is saved after listeners are notified, so the next call can detect
            // the transition.
            mLastAction = mAction;
            // On a successful Stop the UHF module is stopped if it exists; otherwise the barcode
            // module is stopped.
            if (code == ResultCode.NoError && action == ActionType.Stop) {
                if (mRfidUhf != null) {
                    mRfidUhf.stop();
                } else if (mBarcode != null) {
                    mBarcode.stop();
                }
            }
            ATLog.i(TAG, LEVEL, "EVENT. onActionChanged([{0}], {1})", EnumExtension.toString(code),
                EnumExtension.toString(action));
        }

        /// <summary>
        /// Counts as device activity, which delays the next battery poll, and forwards the new mode
        /// to listeners.
        /// </summary>
        public void onOperationModeChanged(OperationMode mode, object parameters) {
            mFailCount = 0;
            mLastTime = Environment.TickCount;
            onReaderOperationModeChanged(mode, parameters);
            ATLog.i(TAG, LEVEL, "EVENT. onOperationModeChanged({0})", EnumExtension.toString(mode));
        }

        /// <summary>
        /// Key events also reset the activity timer before being forwarded to listeners.
        /// </summary>
        public void onKeyEvent(byte keyCode, byte keyState) {
            mFailCount = 0;
            mLastTime = Environment.TickCount;
            onReaderKeyEvent(keyCode, keyState);
            ATLog.i(TAG, LEVEL, "EVENT. onKeyEvent({0}, {1})", keyCode, keyState);
        }

        /// <summary>
        /// Called both by the device and by the keep-alive thread, so a battery report also
        /// postpones the next poll.
        /// </summary>
        public void onBatteryState(int batteryState, object parameters) {
            mFailCount = 0;
            mLastTime = Environment.TickCount;
            onReaderBatteryState(batteryState, parameters);
            ATLog.i(TAG, LEVEL, "EVENT. onBatteryState({0})", batteryState);
        }

        /// <summary>
        /// Sends raw module events to the module that owns them. Tag, access-result and power-gain
        /// events go to UHF; barcode events go to the barcode module.
        /// </summary>
        public void onEvent(int sub, byte[] data) {

            switch (sub) {
                case Constant.EVENT_ACCESS_RESULT:
                case Constant.EVENT_STORED_TAG_VALUE:
                case Constant.EVENT_TAG_VALUE:
                case Constant.EVENT_POWER_GAIN_CHANGED:
                    // The null-conditional call drops the event when no UHF module was built for
                    // this device; other sub codes are ignored.
                    mRfidUhf?.PumpEvent(sub, data);
                    break;

                case Constant.EVENT_BARCODE_VALUE:
                    mBarcode?.PumpEvent(sub, data);
                    break;
            }
        }

        /// <summary>
        /// Called from onStateChanged on Connected. It reads the firmware version, finds the
        /// installed modules, builds and initialises them, and caches the battery level. Any
        /// failure returns false, which makes the caller disconnect.
        /// </summary>
        public sealed override bool initReader() {
            // Locks this object, not mDevice, so GetBatteryLevel can still take the device lock
            // further down.
            lock (this) {
                var device = (ATDeviceATx88) mDevice;

                mVersion = mDevice.getVersion();
                if (string.IsNullOrEmpty(mVersion) == true) {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to unknown firmware version");
                    return false;
                }
                ATLog.i(TAG, LEVEL, "INFO. Version : [{0}]", mVersion);
                Version.setVersion(mVersion);

                try {
                    // Key action is turned off on every connect, whatever setUseActionKey set
                    // earlier.
                    device.setKeyAction(0);
                } catch (ATException e) {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to disable key action");
                    return false;
                }

                try {
                    device.initModuleInfo();
                } catch (ATException e) {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to initialize device option");
                    return false;
                }

                var value = 0;
                try {
                    // An HF module is looked up only when the UHF query returns 0, so one result
                    // value is passed to allocateRfid.
                    value = device.getModuleInfo(DeviceOptionType.RFID_UHF);
                } catch (ATException e) {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to get RFID UHF module");
                    return false;
                }

                // The HF code is read only when no UHF module is reported.
                if (value == 0) {
                    try {
                        value = device.getModuleInfo(DeviceOptionType.RFID_HF);
                    } catch (ATException e) {
                        ATLog.e(TAG, e, "ERROR. initReader() - Failed to get RFID HF module");
                        return false;
                    }
                }

                // The same order applies to barcodes below: the 2D code is queried first, and the
                // 1D code only when it is 0.
                allocateRfid(value);
                try {
                    value = device.getModuleInfo(DeviceOptionType.Barcode2D);
                } catch (ATException e) {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to get 2D barcode");
                    return false;
                }

                if (value == 0) {
                    try {
                        value = device.getModuleInfo(DeviceOptionType.Barcode1D);
                    } catch (ATException e) {
                        ATLog.e(TAG, e, "ERROR. initReader() - Failed to get 1D barcode");
                        return false;
                    }
                }

                allocateBarcode(value);
                // Modules are initialised in order: barcode, then HF, then UHF. The first failure
                // stops the connect.
                if (mBarcode != null && mBarcode.initMoudle() == false) {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize barcode module");
                    return false;
                }

                if (mRfidHf != null && mRfidHf.initMoudle() == false) {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize rfid hf module");
                    return false;
                }

                if (mRfidUhf != null && mRfidUhf.initMoudle() == false) {
                    ATLog.e(TAG, "ERROR. initReader() - Failed to initialize rfid uhf module");
                    return false;
                }

                // Seeds mBatteryState so getters have a value before the keep-alive thread's first
                // read.
                try {
                    mBatteryState = GetBatteryLevel(device);
                } catch (ATException e) {
                    ATLog.e(TAG, e, "ERROR. initReader() - Failed to get battery state");
                    return false;
                }

                ATLog.i(TAG, LEVEL, "INFO. Battery State : [{0}]", mBatteryState);
                return true;
            }
        }

        /// <summary>
        /// Only 0x01, 0x02, 0x03 and 0x06 create a UHF module, with 0x06 using the ATD class and
        /// the others the ATM class. 0x05 and any unlisted value set mRfidUhf to null, and 0x04
        /// sets mRfidHf to null instead.
        /// </summary>
        private void allocateRfid(int value) {
            switch (value) {
                case 0x01:
                    mRfidUhf = new ATRfidUhfATM(ModuleRfidUhfType.I900MA, this);
                    break;
                case 0x05:
                    mRfidUhf = null;
                    break;
                case 0x02:
                    mRfidUhf = new ATRfidUhfATM(ModuleRfidUhfType.I2000MI, this);
                    break;
                case 0x03:
                    mRfidUhf = new ATRfidUhfATM(ModuleRfidUhfType.AT6EM, this);
                    break;
                case 0x04:
                    mRfidHf = null;
                    break;
                case 0x06:
                    mRfidUhf = new ATRfidUhfATD(ModuleRfidUhfType.ATR2000S, this);
                    break;
                default:
                    mRfidUhf = null;
                    break;
            }

            ATLog.i(TAG, LEVEL, "INFO. allocateRfidUhf({0})", value);
        }

        /// <summary>
        /// 0x0D and 0x0E both create the SE965 module, 0x0B the SE4710 and 0x0C the N36XX. Any
        /// other value, 0 included, leaves mBarcode null.
        /// </summary>
        private void allocateBarcode(int value) {
            switch (value) {
                case 0x0E:
                    mBarcode = new ATBarcodeSsiSE965(this);
                    break;
                case 0x0D:
                    mBarcode = new ATBarcodeSsiSE965(this);
                    break;
                case 0x0B:
                    mBarcode = new ATBarcodeSsiSE4710(this);
                    break;
                case 0x0C:
                    mBarcode = new ATBarcodeSpcN36XX(this);
                    break;
                default:
                    mBarcode = null;
                    break;
            }
            ATLog.i(TAG, LEVEL, "INFO. allocateBarcode({0})", value);
        }

        /// <summary>
        /// Guard used by every command: it needs a device object and a Stop action state, otherwise
        /// it sets mLastError and throws.
        /// </summary>
        protected void assertAction() {
            if (mDevice == null) {
                mLastError = ResultCode.InvalidModule;
                ATLog.e(TAG, "ERROR. assertAction() - Failed to invalid module object");
                throw new ATException(ResultCode.InvalidModule);
            }

            // Any action other than Stop, such as inventory or stored-data transfer, makes the
            // command fail with InOperation.
            if (mAction != ActionState.Stop) {
                mLastError = ResultCode.InOperation;
                ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation");
                throw new ATException(mLastError);
            }
        }

        /// <summary>
        /// Reads the percentage when the firmware supports it and the raw remains value otherwise;
        /// this choice must match how getBatteryState reads the cached value.
        /// </summary>
        private int GetBatteryLevel(ATDeviceATx88 device) {
            var state = 0;
            // Holding the device lock keeps the poll from running in the middle of another
            // command's exchange.
            lock (mDevice) {
                if (Version.IsSupportLifePercentage) {
                    state = device.getBatteryPercentage();
                } else {
                    state = device.getBatteryRemains();
                }
            }
            return state;
        }


        /// <summary>
        /// Keep-alive loop. While no action runs, it reads the battery once at start and then again
        /// whenever no device event has arrived within mCheckInterval. A change is reported through
        /// onBatteryState.
        /// </summary>
        private void BackgroundProc() {
            // mIsThreadAlive is set before the thread starts, so a DISCONNECT that clears it early
            // still ends the loop.
            var bFirstState = true;
            var state = 0;

            ATLog.i(TAG, LEVEL, "+++ INFO. BackgroundProc");
            // The device reference is captured once for the thread's whole lifetime.
            var device = mDevice as ATDeviceATx88;
            while (mIsThreadAlive == true) {
                // No polling happens while an action runs, so polls do not mix with an active
                // operation; the thread just sleeps.
                if (mAction == ActionState.Stop) {
                    if (bFirstState == true) {
                        // A failed first read is tried again on the next pass instead of ending
                        // the keep-alive thread.
                        try {
                            state = GetBatteryLevel(device);
                            mBatteryState = state;
                            bFirstState = false;
                            onBatteryState(mBatteryState, null);
                        } catch (ATException) {
                        }
                    }

                    // mLastTime is moved forward by every device event, so a device that keeps
                    // sending events is not polled.
                    if (Environment.TickCount - mLastTime > mCheckInterval) {
                        try {
                            state = GetBatteryLevel(device);
                            if (state != mBatteryState) {
                                mBatteryState = state;
                                onBatteryState(mBatteryState, null);
                            }
                        } catch (ATException e) {
                            mLastError = e.getCode();
                            checkError();
                            ATLog.e(TAG, e, "ERROR. mBackground.run() - Failed to get battery state [{0}]",
                                EnumExtension.toString(mLastError));
                            // Only SendFail and Timeout count as a lost link. Other errors are
                            // logged and the loop goes on.
                            if (mLastError == ResultCode.SendFail ||
                                mLastError == ResultCode.Timeout) {
                                // On a network (Wi-Fi) transport the reader is never disconnected
                                // from here, even after a failed send or a timeout.
                                if (device.getTransport().getConnectType() != ConnectType.Wifi) {
                                    disconnect();
                                    if (mLastAction != ActionState.Stop) {
                                        mLastAction = ActionState.Stop;
                                    }
                                }
                            }
                        }

                        // Runs after both success and failure, so mLastError is cleared even after
                        // a failed poll.
                        resetError();
                    } else {
                        SysUtil.sleep(CHECK_INTERVAL);
                    }
                } else {
                    // Same wait as the idle branch, so the busy loop does not spin while an action
                    // runs.
                    SysUtil.sleep(CHECK_INTERVAL);
                }
            }

            ATLog.i(TAG, LEVEL, "--- INFO. BackgroundProc");
        }
    }
}
