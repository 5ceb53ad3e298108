/*
 * Connects the base class's generic UHF reader calls to an ATM module object that the constructor
 * creates, and turns each call into one or more module commands that run under lock on that
 * module. Start commands first check that the reader is idle. For tag accesses, setAction then
 * saves and switches off continuous mode and loads the password before the command is sent, and a
 * failed start writes the saved mode back through checkError. Getters and setters share one
 * pattern: assertAction, a locked module call, setException and rethrow on ATException, and
 * resetError on success. Version and power range are cached after their first read, and the Tx
 * on/off table filled by initMoudle bounds the inventory and idle time setters. The module's tag,
 * access-result and power callbacks are forwarded to the registered listeners.
 */
using System;
using System.Collections.Generic;
using com.draderio.lib.device;
using com.draderio.lib.diagnostics;
using com.draderio.lib.module.rfid.uhf.module.atm;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.module.rfid.uhf.types;
using com.draderio.lib.module.rfid.uhf.module;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.rfid.uhf.atm
{
    /// <summary>
    /// Driver that connects the generic UHF reader API to the ATM module. It also receives the
    /// module's tag, access-result and power events and forwards them to the listeners.
    /// </summary>
    public sealed class ATRfidUhfATD : ATRfidUhf, ATModuleRfidUhf.IModuleRfidUhfEventListener
    {
        /// <summary>
        /// Cached power gain range. Null means it has not been read yet. It is filled by initMoudle
        /// or by the first getPowerRange, and no code in this class sets it back to null after the
        /// constructor, so each later call returns the first range read.
        /// </summary>
        private PowerRange mPowerRange;
        /// <summary>
        /// Cached version string. Empty means not read yet, because getVersion tests it with
        /// StringUtil.isNullOrEmpty. So a module that reports an empty version is queried again on
        /// every getVersion call, and the assertAction check runs each time too.
        /// </summary>
        private string mVersion;
        /// <summary>
        /// Holds the continuous-mode setting saved by setAction, so checkError can restore it after
        /// a failed access start. It starts as true until the first access saves the real value.
        /// </summary>
        private bool mIsContinuousMode;

        /// <summary>
        /// The reader goes to the base constructor. Its protocol object, together with this
        /// instance, is then used to build the module. This instance implements the module's event
        /// listener interface, whose callbacks appear near the end of the class.
        /// </summary>
        public ATRfidUhfATD(ModuleRfidUhfType type, IReader reader) : base(reader)
        {
            // Tag passed as the first argument of every ATLog call in this class, so all log lines
            // from this driver carry the class name.
            TAG = typeof(ATRfidUhfATD).Name;

            // mModule is not declared as ATModuleRfidUhfATM, which is why every method casts it
            // before calling module-specific commands. The same object is the lock target for all
            // module traffic here, so it must stay non-null and must not be replaced while calls
            // are running.
            mModule = new ATModuleRfidUhfATM(type, reader.getProtocol(), this);

            // Both caches start empty. mPowerRange is filled by initMoudle or getPowerRange, and
            // mVersion only by getVersion.
            mPowerRange = null;
            mVersion = "";
            mIsContinuousMode = true;
        }

        #region Public Methods

        /// <summary>
        /// Fills the cached power range and the Tx on/off timing table once, reading each from the
        /// module only while its field is still null. Then it applies the FCC on/off timing. Any
        /// ATException from these steps is logged and reported as false rather than thrown.
        /// </summary>
        public sealed override bool initMoudle()
        {
            // All three steps share one try block. If getRegion or setFccOnOffTime throws after
            // the power range was read, mPowerRange stays filled, and a later initMoudle call
            // repeats only the steps whose field is still null, plus setFccOnOffTime.
            try
            {
                if (mPowerRange == null)
                {
                    // The module returns the range as a key/value pair. Key becomes the first
                    // PowerRange argument and Value the second, the same mapping that
                    // getPowerRange uses.
                    var powerRange = ((ATModuleRfidUhfATM)mModule).getPowerGainRange();
                    mPowerRange = new PowerRange(powerRange.Key, powerRange.Value);
                }

                // The timing limits depend on the region currently stored in the module.
                // mTxOnOffTime must exist before setInventoryTime or setIdleTime are called,
                // because both read their bounds from it without a null check.
                if (mTxOnOffTime == null)
                {
                    // The module's region code is mapped to a GlobalBandType with
                    // EnumExtension.valueOf and a cast, the same mapping getGlobalBand uses, and
                    // the timing table is built for that band.
                    var globalBand = ((ATModuleRfidUhfATM)mModule).getRegion();
                    mTxOnOffTime = new TxOnOffTime(
                        (GlobalBandType)EnumExtension.valueOf(typeof(GlobalBandType), globalBand));
                }

                // Runs on every call, even when both caches were already filled.
                setFccOnOffTime();
            }
            catch (ATException e)
            {
                // Only ATException is caught. Any other exception type thrown by these calls
                // reaches the caller instead of turning into a false result.
                ATLog.e(TAG, e, "ERROR. initReader() - Failed to get power range");
                return false;
            }

            // Reached only when both caches are filled and setFccOnOffTime returned without
            // throwing.
            return true;
        }

        /// <summary>
        /// Inventory does not go through setAction. Continuous mode and the access password are
        /// left as configured, and a start failure does not need a continuous-mode restore.
        /// </summary>
        public sealed override ResultCode inventory6c()
        {
            try
            {
                // Before throwing, assertAction has already stored InvalidModule, NotSupported or
                // InOperation as the reader's last error. The catch therefore just returns that
                // stored code.
                assertAction();
            }
            catch (ATException)
            {
                ATLog.e(TAG, "ERROR. inventory6c() - Failed to assert action");
                return mReader.getLastError();
            }

            // Holding the lock makes the action-state change and the start command one step with
            // respect to every other method here that also locks mModule.
            lock (mModule)
            {
                // The action state is set before the start command. If the start fails, the state
                // is left to the reader's error check to handle.
                mReader.setAction(ActionState.Inventory6c);
                // The module's start result becomes the reader's last error. Anything other than
                // NoError means the module refused the start.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).inventory());

                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. inventory6c() - Failed to start inventory");
                    // The reader's checkError is called here, not this class's. Inventory never
                    // went through setAction, so continuous mode was never switched off and there
                    // is no saved mode to write back.
                    mReader.checkError();
                    return mReader.getLastError();
                }

                // Clears the last error so callers see NoError after a successful start. This
                // method does not touch the action state, so it stays Inventory6c until something
                // else changes it.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. inventory6c()");
            return ResultCode.NoError;
        }

        public sealed override ResultCode inventory6b()
        {
            // No module call and no action or module check. 6B inventory always returns
            // NotSupported, and the reader's last error is left unchanged.
            ATLog.e(TAG, "ERROR. inventory6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /// <summary>
        /// Each access start, here and in writeMemory6c, lock6c, permaLock6c and kill6c, uses the
        /// same sequence: assertAction outside the lock, then setAction, the module command, and
        /// this class's checkError if the start fails.
        /// </summary>
        public sealed override ResultCode readMemory6c(BankType bank, int offset, int length, string password)
        {
            try
            {
                // This check runs before the lock is taken. Its failure is turned into a returned
                // ResultCode rather than passed on as an exception.
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to assert action", bank,
                    offset, length, maskPassword(password));
                return mReader.getLastError();
            }

            // All module traffic in this class is serialised on mModule, so a command and its
            // follow-up reads never interleave with another thread's commands.
            lock (mModule)
            {
                // setAction is the step that saves and switches off continuous mode and loads the
                // password. The module command below therefore runs with continuous mode off.
                try
                {
                    // On failure, setAction has already recorded the error on the reader and left
                    // the action state at NONE.
                    setAction(ActionState.ReadMemory6c, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to set action",
                        bank, offset, length, maskPassword(password));
                    return mReader.getLastError();
                }

                // Bank codes come from EnumExtension.getCode; offset and length are passed to the
                // module unchanged.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).readMemory(EnumExtension.getCode(bank), offset,
                    length));

                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to start read memory",
                        bank, offset, length, maskPassword(password));
                    // checkError writes back the continuous mode that setAction saved and switched
                    // off.
                    return checkError();
                }

                // On success the last error is cleared, while the action state stays ReadMemory6c
                // and continuous mode stays off. This method writes the saved mode back only on
                // the failure path above.
                mReader.resetError();
            }

            // The password is masked in the log. Bank, offset and length are logged as the caller
            // gave them.
            ATLog.i(TAG, LEVEL, "INFO. readMemory6c({0}, {1}, {2}, [{3}])", bank, offset, length,
                maskPassword(password));
            return ResultCode.NoError;
        }

        public sealed override ResultCode readMemory6b(int offset, int length, string password)
        {
            password = StringUtil.getNull(password);

            // No module call and no action check. 6B reads always return NotSupported without
            // changing the reader's last error.
            ATLog.e(TAG, "ERROR. readMemory6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /// <summary>
        /// Follows the readMemory6c sequence. The data string goes to the module's writeMemory
        /// unchanged, and every log line in this method shows data in clear text, while only the
        /// password is masked.
        /// </summary>
        public sealed override ResultCode writeMemory6c(BankType bank, int offset, string data, string password)
        {
            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to assert action",
                    bank, offset, data, maskPassword(password));
                return mReader.getLastError();
            }

            lock (mModule)
            {
                try
                {
                    setAction(ActionState.WriteMemory6c, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to set action",
                        bank, offset, data, maskPassword(password));
                    return mReader.getLastError();
                }

                // Bank is converted with EnumExtension.getCode as in readMemory6c. Offset and data
                // are passed as given, with no length or format check in this class.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).writeMemory(EnumExtension.getCode(bank),
                    offset, data));

                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to start write memory",
                        bank, offset, data, maskPassword(password));
                    // checkError writes back the continuous mode saved by setAction, then returns
                    // the reader's code after its own check. If the restore fails, that code comes
                    // from the restore.
                    return checkError();
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. writeMemory6c({0}, {1}, [{2}], [{3}])", bank, offset, data,
                maskPassword(password));
            return ResultCode.NoError;
        }

        public sealed override ResultCode writememory6b(int offet, string data, string password)
        {
            password = StringUtil.getNull(password);

            // As with the other 6B operations, this always returns NotSupported with no module
            // call and no change to the last error.
            ATLog.e(TAG, "ERROR. writememory6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /// <summary>
        /// The module takes a lock value and a mask. The mask is the union of the bits to lock and
        /// the bits to unlock, so every bit that changes is named in it. Example: lock 0x0002 with
        /// unlock 0x0004 gives mask 0x0006, and lock value 0x0002.
        /// </summary>
        public sealed override ResultCode lock6c(Lock6cParam param, string password)
        {
            // The lock and unlock values are read before assertAction. A null param therefore
            // throws NullReferenceException before any reader error code is set.
            var lockv = param.getLock();
            var unlock = param.getUnlock();
            var mask = lockv | unlock;

            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. lock6c([{0}], [{1}]) - Failed to assert action", param,
                    maskPassword(password));
                return mReader.getLastError();
            }

            lock (mModule)
            {
                try
                {
                    setAction(ActionState.Lock, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. lock6c([{0}], [{1}]) - Failed to set action", param,
                        maskPassword(password));
                    return mReader.getLastError();
                }

                // Bits that are in unlock only appear in mask but not in lockv, so they are
                // written as zero. Example: lock 0x0000 with unlock 0x0008 gives mask 0x0008 and
                // value 0x0000, which clears that one bit.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).Lock(lockv, mask));

                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. lock6c([{0}], [{1}]) - Fialed to start lock", param,
                        maskPassword(password));
                    // A failed lock start restores continuous mode through checkError, exactly as
                    // the read and write paths do.
                    return checkError();
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. lock6c([{0}], [{1}])", param, maskPassword(password));
            return ResultCode.NoError;
        }

        public sealed override ResultCode permaLock6c(PermaLock6cParam param, string password)
        {
            // As in lock6c, this is read before assertAction, so a null param throws
            // NullReferenceException before any check runs.
            var permalock = param.getPermalock();

            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. permaLock6c([{0}], [{1}]) - Failed to assert action", param,
                    maskPassword(password));
                return mReader.getLastError();
            }

            lock (mModule)
            {
                try
                {
                    setAction(ActionState.PermaLock, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. permaLock6c([{0}], [{1}]) - Failed to set action", param,
                        maskPassword(password));
                    return mReader.getLastError();
                }

                // For permalock, the same bits are passed as both value and mask, so only the bits
                // set in the parameter are affected.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).permaLock(permalock, permalock));

                // Failure handling matches lock6c: the error is logged, then checkError restores
                // continuous mode and supplies the returned code.
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. permaLock6c([{0}], [{1}]) - Fialed to start lock", param,
                        maskPassword(password));
                    return checkError();
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. permaLock6c([{0}], [{1}])", param, maskPassword(password));
            return ResultCode.NoError;
        }

        public sealed override ResultCode lock6b(Lock6bParam param, string password)
        {
            password = StringUtil.getNull(password);

            ATLog.e(TAG, "ERROR. lock6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /// <summary>
        /// Kill takes no bank or data arguments. The password is the only input, used both for the
        /// access step and for the command itself.
        /// </summary>
        public sealed override ResultCode kill6c(string password)
        {
            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. kill6c([{0}]) - Failed to assert action", maskPassword(password));
                return mReader.getLastError();
            }

            lock (mModule)
            {
                try
                {
                    // setAction works on its own copy of the password, normalised by
                    // StringUtil.getNull. The kill command below still receives the caller's
                    // original string.
                    setAction(ActionState.Kill, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. kill6c([{0}]) - Failed to set action", maskPassword(password));
                    return mReader.getLastError();
                }

                // The kill password goes straight to the kill command. The same string was also
                // loaded as the access password in setAction.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).kill(password));

                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. kill6c([{0}]) - Failed to start kill", maskPassword(password));
                    return checkError();
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. kill6c([{0}])", maskPassword(password));
            return ResultCode.NoError;
        }

        /// <summary>
        /// Checks only the module, not the action state, because stopping must be allowed while an
        /// action is running.
        /// </summary>
        public sealed override ResultCode stop()
        {
            try
            {
                assertModule();
            }
            catch (ATException)
            {
                ATLog.e(TAG, "ERROR. stop() - Failed to assert module");
                return mReader.getLastError();
            }

            lock (mModule)
            {
                // The error path below calls the reader's checkError directly rather than this
                // class's checkError, so no continuous-mode restore happens here.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).stopAction());

                // If stop fails, the action state is left as it was. Only the reader's error check
                // runs, and the code it leaves behind is returned.
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. stop() - Failed to stop action");
                    mReader.checkError();
                    return mReader.getLastError();
                }

                // After a successful stop, this method neither sets the action state nor restores
                // the continuous mode that setAction switched off. resetError only clears the last
                // error.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. stop()");
            return ResultCode.NoError;
        }

        #region Get & Set

        /// <summary>
        /// The version is read from the module once and cached. assertAction, and so the
        /// in-operation check, applies only on that first read. A cached value is returned even
        /// while an action is running.
        /// </summary>
        public sealed override string getVersion()
        {
            if (StringUtil.isNullOrEmpty(mVersion))
            {
                // assertAction throws straight to the caller here, unlike the start commands,
                // which turn its failure into a ResultCode.
                assertAction();

                lock (mModule)
                {
                    try
                    {
                        // Assigned only after the module call returns. On ATException, mVersion
                        // keeps its empty value, so the next getVersion call asks the module
                        // again.
                        mVersion = ((ATModuleRfidUhfATM)mModule).getVersion();
                    }
                    catch (ATException e)
                    {
                        // setException stores the exception's code and runs the reader's check
                        // before the log line reads the last error. The logged code is therefore
                        // the one left after that check, which may differ from e's code.
                        setException(e);
                        ATLog.e(TAG, e, "ERROR. getVersion() - Failed to get rfid uhf version [{0}]",
                            EnumExtension.toString(mReader.getLastError()));
                        // Rethrows the same exception object, so callers see the module's
                        // ResultCode. In C#, this throw form restarts the stack trace at this
                        // method, unlike a bare throw.
                        throw e;
                    }

                    mReader.resetError();
                }
            }

            ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", mVersion);
            return mVersion;
        }

        /// <summary>
        /// Cached the same way as the version. initMoudle may already have filled it, and then no
        /// module call is made.
        /// </summary>
        public sealed override PowerRange getPowerRange()
        {
            if (mPowerRange == null)
            {
                // Skipped once the cache is filled, so a cached range is returned even while an
                // action runs. An empty cache during an action throws InOperation instead.
                assertAction();

                lock (mModule)
                {
                    try
                    {
                        var range = ((ATModuleRfidUhfATM)mModule).getPowerGainRange();
                        // The field is replaced only after getPowerGainRange returns. If the
                        // module call throws, mPowerRange stays null and the next call retries.
                        mPowerRange = new PowerRange(range.Key, range.Value);
                    }
                    catch (ATException e)
                    {
                        setException(e);
                        ATLog.e(TAG, e, "ERROR. getPowerRange() - Failed to get power [{0}]",
                            EnumExtension.toString(mReader.getLastError()));
                        throw e;
                    }

                    mReader.resetError();
                }
            }

            ATLog.i(TAG, LEVEL, "INFO. getPowerRange() - [{0}]", mPowerRange);
            return mPowerRange;
        }

        public sealed override int getPower()
        {
            // 0 is only an initial value. Every path either overwrites it with the module's gain
            // or throws.
            var power = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Not cached: each call queries the module. The result is not compared with
                    // mPowerRange.
                    power = ((ATModuleRfidUhfATM)mModule).getPowerGain();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getPower() - Failed to get power [{0}]",
                        EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getPower() - [{0}]", power);
            return power;
        }

        public sealed override void setPower(int power)
        {
            // There is no range check against mPowerRange here. The value goes to the module as
            // given, and a rejection can only come back as an ATException from the module call.
            assertAction();

            lock (mModule)
            {
                // On success the new gain is not cached anywhere in this class. A later getPower
                // asks the module again.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setPowerGain(power);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setPower({0}) - Failed to set power [{1}]", power,
                        EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setPower({0})", power);
        }

        public sealed override bool getContinuousMode()
        {
            var mode = false;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Any positive value the module reports counts as enabled.
                    mode = ((ATModuleRfidUhfATM)mModule).getContinuousMode() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setContinuousMode() - Failed to get continuous mode [{0}]",
                        EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setContinuousMode() - [{0}]", mode);
            return mode;
        }

        public sealed override void setContinuousMode(bool enabled)
        {
            // Because assertAction blocks this call during an action, the mode cannot change while
            // an access runs. This setter does not update mIsContinuousMode, which holds only what
            // setAction saved at the last access start.
            assertAction();

            lock (mModule)
            {
                // true is sent as 1 and false as 0, the same encoding that setAction and
                // checkError use. The getter treats any positive value as enabled.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setContinuousMode(enabled ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e,
                        "ERROR. setContinuousMode({0}) - Failed to set continuous mode [{1}]",
                        enabled, EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setContinuousMode({0})", enabled);
        }

        /// <summary>
        /// The log line masks the password, but the return value is the real one.
        /// </summary>
        public sealed override string getAccessPassword()
        {
            var password = "";

            assertAction();

            lock (mModule)
            {
                try
                {
                    // The module's string is returned as it is. If it is null or empty,
                    // maskPassword leaves it unmasked in the log line below.
                    password = ((ATModuleRfidUhfATM)mModule).getAccessPassword();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getAccessPassword() - Failed to get access password [{0}]",
                        EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getAccessPassword() - [{0}]", maskPassword(password));
            return password;
        }

        public sealed override void setAccessPassword(string password)
        {
            // Every access start overwrites the module's access password through setAction. A
            // value set here is therefore replaced by the next read, write, lock, permalock or
            // kill.
            assertAction();

            lock (mModule)
            {
                // Unlike setAction, this path does not pass the password through
                // StringUtil.getNull, so the module receives exactly the caller's string.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setAccessPassword(password);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e,
                        "ERROR. setAccessPassword([{0}]) - Failed to set access password [{1}]",
                        maskPassword(password), EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setAccessPassword([{0}])", maskPassword(password));
        }

        public sealed override GlobalBandType getGlobalBand()
        {
            // Korea is only the initial value. It is replaced by the mapped module code, or the
            // method throws.
            var band = GlobalBandType.Korea;

            assertAction();

            lock (mModule)
            {
                try
                {
                    var code = ((ATModuleRfidUhfATM)mModule).getRegion();
                    // The same EnumExtension.valueOf mapping builds the Tx on/off table in
                    // initMoudle, so the band reported here is the one that table was built for,
                    // provided the region has not changed since.
                    band = (GlobalBandType)EnumExtension.valueOf(typeof(GlobalBandType), code);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getGlobalBand() - Failed to get global band [{0}]",
                        EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getGlobalBand() - [{0}]", band);
            return band;
        }

        /// <summary>
        /// Changing the region requires the fixed GLOBAL_BAND_PWD. A mismatch throws
        /// RFID_UHF_INVALID_ACCESS_PASSWORD before the module is touched. The reader's last error
        /// is not set on that path.
        /// </summary>
        public sealed override void setGlobalBand(GlobalBandType band, string password)
        {
            // assertAction runs before the password comparison. During an action the caller gets
            // InOperation, not InvalidPassword, whatever password was given.
            assertAction();

            // Equals is called on the constant, so a null password is rejected rather than raising
            // NullReferenceException.
            if (!GLOBAL_BAND_PWD.Equals(password))
            {
                ATLog.e(TAG, "ERROR. invalid password - {0}", maskPassword(password));
                throw new ATException(ResultCode.InvalidPassword);
            }

            lock (mModule)
            {
                // After the region changes, mTxOnOffTime still holds the table built for the band
                // read in initMoudle. Only initMoudle builds it, and only while it is null, so the
                // inventory and idle time bounds are not recomputed here.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setRegion(EnumExtension.getCode(band));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setGlobalBand({0}) - Failed to set global band [{1}]",
                        EnumExtension.toString(band), EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setGlobalBand({0})", EnumExtension.toString(band));
        }

        public sealed override bool getReportRssi()
        {
            bool rssi = false;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Any positive value from the module counts as enabled. The setter below
                    // writes 1 or 0.
                    rssi = ((ATModuleRfidUhfATM)mModule).getReportRssi() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getReportRssi() - Failed to get report rssi [{0}]",
                        EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getReportRssi() - [{0}]", rssi);
            return rssi;
        }

        public sealed override void setReportRssi(bool enabled)
        {
            assertAction();

            lock (mModule)
            {
                // Sends 1 for true and 0 for false. Nothing in this class caches the RSSI setting.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setReportRssi(enabled ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setReportRssi({0}) - Failed to set report rssi [{1}]",
                        enabled, EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setReportRssi({0})", enabled);
        }

        public sealed override int getOperationTime()
        {
            var time = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Read from the module on every call, with nothing cached.
                    time = ((ATModuleRfidUhfATM)mModule).getOperationTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getOperationTime() - Failed to get operation time [{0}]",
                        EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getOperationTime() - [{0}]", time);
            return time;
        }

        public sealed override void setOperationTime(int time)
        {
            assertAction();

            lock (mModule)
            {
                // Passed straight to the module. Unlike the inventory and idle times, there is no
                // range check against mTxOnOffTime.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setOperationTime(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setOperationTime({0}) - Failed to set operation time [{1}]",
                        time, EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setOperationTime({0})", time);
        }

        public sealed override int getInventoryTime()
        {
            var time = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Read from the module each time, not from mTxOnOffTime. It reports the
                    // module's value even if the cached FCC on-time is different.
                    time = ((ATModuleRfidUhfATM)mModule).getInventoryTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getInventoryTime() - Failed to get inventory time [{0}]",
                        EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getInventoryTime() - [{0}]", time);
            return time;
        }

        /// <summary>
        /// The allowed range comes from the Tx on/off table for the region, with a lower bound 20
        /// below onTimeMin. Example: with onTimeMin 100 and onTimeMax 400, values 80 to 400 are
        /// accepted and 79 is rejected. The bounds are inclusive.
        /// </summary>
        public sealed override void setInventoryTime(int time)
        {
            assertAction();

            lock (mModule)
            {
                // mTxOnOffTime is dereferenced without a null check, so initMoudle must have run
                // first.
                if (mTxOnOffTime.onTimeMax() < time ||
                    mTxOnOffTime.onTimeMin() - 20 > time)
                {
                    // The range check throws before any module call and without setException. An
                    // out-of-range time therefore leaves the reader's last error unchanged and
                    // runs no reader error check.
                    var e = new ATException(ResultCode.InvalidParameter);
                    ATLog.e(TAG, e, "ERROR. setInventoryTime({0}) - [min:{1}, max:{2}]", time,
                        mTxOnOffTime.onTimeMin() - 20, mTxOnOffTime.onTimeMax());
                    throw e;
                }

                try
                {
                    ((ATModuleRfidUhfATM)mModule).setInventoryTime(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setInventoryTime({0}) - Failed to set inventory time [{1}]",
                        time, EnumExtension.toString(mReader.getLastError()));
                    throw e;
                }

                // The cached FCC on-time is updated only after the module accepts the value, so
                // the cache never holds a time the module rejected.
                mTxOnOffTime.setOnTimeFCC(time);

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setInventoryTime({0})", time);
        }

        public sealed override int getIdleTime()
        {
            var time = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // The module's idle time is returned unchanged and is not compared with
                    // mTxOnOffTime.
                    time = ((ATModuleRfidUhfATM)mModule).getIdleTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getIdleTime() - Failed to get idle time [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getIdleTime() - [{0}]", time);
            return time;
        }

        /// <summary>
        /// Same pattern as setInventoryTime, but without the 20 offset: time must lie inclusively
        /// between offTimeMin and offTimeMax.
        /// </summary>
        public sealed override void setIdleTime(int time)
        {
            assertAction();

            lock (mModule)
            {
                // Example: with offTimeMin 50 and offTimeMax 200, the values 50 and 200 are
                // accepted, while 49 and 201 throw InvalidParameter before the module is
                // contacted.
                if (mTxOnOffTime.offTimeMax() < time ||
                    mTxOnOffTime.offTimeMin() > time)
                {
                    // As in setInventoryTime, this rejection skips setException, so the reader's
                    // last error is not changed.
                    var e = new ATException(ResultCode.InvalidParameter);
                    ATLog.e(TAG, e, "ERROR. setIdleTime({0}) - [min:{1}, max:{2}]", time,
                        mTxOnOffTime.offTimeMin(), mTxOnOffTime.offTimeMax());
                    throw e;
                }

                try
                {
                    ((ATModuleRfidUhfATM)mModule).setIdleTime(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setIdleTime({0}) - Failed to set idle time [{1}]", time,
                        mReader.getLastError());
                    throw e;
                }

                // Updated only after the module accepts the new idle time.
                mTxOnOffTime.setOffTimeFCC(time);

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setIdleTime({0})", time);
        }

        /// <summary>
        /// Tag count limit, same-tag report time, TID read length and CW delay always throw
        /// RESULT_NOT_SUPPORTED. None of them touch the reader's last error.
        /// </summary>
        public sealed override int getLimitTagCount()
        {
            // No assertAction runs, so NotSupported is thrown even during an action, or when
            // mModule is null.
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override void setLimitTagCount(int count)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override int getSameTagReportTime()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override void setSameTagReportTime(int time)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override bool getReportMode()
        {
            var mode = false;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Any positive value from the module counts as enabled, the same rule as for
                    // continuous mode and RSSI.
                    mode = ((ATModuleRfidUhfATM)mModule).getReportMode() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getReportMode() - Failed to get report mode [%s]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getReportMode() - [%s]", mode);
            return mode;
        }

        public sealed override void setReportMode(bool enabled)
        {
            assertAction();

            lock (mModule)
            {
                // Sends 1 for true and 0 for false. No local state depends on the report mode.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setReportMode(enabled ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setReportMode(%s) - Failed to set report mode [%s]", enabled,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setReportMode(%s)", enabled);
        }

        public sealed override int getReadTidLength()
        {
            // Thrown unconditionally, like the tag count and report time accessors, with no module
            // call.
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override void setReadTidLength(int length)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override AlgorithmType getAlgorithmType()
        {
            var algorithm = AlgorithmType.FixedQ;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // The module's algorithm code is mapped to AlgorithmType with
                    // EnumExtension.valueOf. The setter sends EnumExtension.getCode, so a set
                    // followed by a get goes through the same code table in both directions.
                    algorithm =
                        (AlgorithmType)EnumExtension.valueOf(
                            typeof(AlgorithmType), ((ATModuleRfidUhfATM)mModule).getAlgorithm()
                        );
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getAlgorithmType() - Failed to get algorithm type [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getAlgorithmType() - [{0}]", algorithm);
            return algorithm;
        }

        public sealed override void setAlgorithmType(AlgorithmType type)
        {
            assertAction();

            lock (mModule)
            {
                // The enum is converted with EnumExtension.getCode before it is sent. No other
                // value is checked or cached.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setAlgorithm(EnumExtension.getCode(type));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setAlgorithmType({0}) - Failed to set algorithm type [{1}]",
                        type, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setAlgorithmType({0})", type);
        }

        public sealed override int getStartQ()
        {
            var qValue = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Start Q, min Q and max Q are separate module values, each read in its own
                    // call.
                    qValue = ((ATModuleRfidUhfATM)mModule).getStartQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getStartQ() - Failed to get start Q [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getStartQ() - [{0}]", qValue);
            return qValue;
        }

        public sealed override void setStartQ(int value)
        {
            // No ordering between start, min and max Q is checked here. For example, a start Q
            // below the current min Q is passed on, and only the module can reject it.
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setStartQ(value);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setStartQ({0}) - Failed to set start Q [{1}]", value,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setStartQ({0})", value);
        }

        public sealed override int getMinQ()
        {
            var qValue = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    qValue = ((ATModuleRfidUhfATM)mModule).getMinQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getMinQ() - Failed to get min Q [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getMinQ() - [{0}]", qValue);
            return qValue;
        }

        public sealed override void setMinQ(int value)
        {
            // Passed to the module without comparing it against start Q or max Q.
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMinQ(value);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setMinQ({0}) - Failed to set min Q [{1}]", value,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setMinQ({0})", value);
        }

        public sealed override int getMaxQ()
        {
            var qValue = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    qValue = ((ATModuleRfidUhfATM)mModule).getMaxQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getMaxQ() - Failed to get max Q [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getMaxQ() - [{0}]", qValue);
            return qValue;
        }

        public sealed override void setMaxQ(int value)
        {
            // Like setMinQ, this sends the value unchecked against the other two Q settings.
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMaxQ(value);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setMaxQ({0}) - Failed to set max Q [{1}]", value,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setMaxQ({0})", value);
        }

        /// <summary>
        /// A frequency table is built from two module values: a table word and a mask word. The
        /// slots they select are listed by FreqTableList. Each slot's frequency is then queried one
        /// by one, and the finished list is sorted before it is returned.
        /// </summary>
        public sealed override FreqTableList getFreqTable()
        {
            // Both words are assigned in try blocks whose catches rethrow. So whenever
            // FreqTableList is constructed below, table and mask hold module values.
            long mask;
            long table;
            FreqTableList list = null;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // The table word is read first. If the mask read fails afterwards, the table
                    // value is discarded along with the exception.
                    table = ((ATModuleRfidUhfATM)mModule).getFreqTable();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getFreqTable() - Failed to get frequency table [%s]",
                        mReader.getLastError());
                    throw e;
                }

                try
                {
                    mask = ((ATModuleRfidUhfATM)mModule).getFreqTableMask();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getFreqTable() - Failed to get frequency mask table [%s]",
                        mReader.getLastError());
                    throw e;
                }

                // getCount and getSlot are derived by FreqTableList from these two values, which
                // fixes how many per-slot queries follow.
                list = new FreqTableList(table, mask);

                // getCount is evaluated on each pass. If FreqTableList derives a count of zero, no
                // frequency query is made, and the empty list is sorted and returned.
                for (var i = 0; i < list.getCount(); i++)
                {
                    try
                    {
                        // One module round trip per slot, all under the same lock, so the table
                        // cannot change between queries.
                        list.setFrequency(i, ((ATModuleRfidUhfATM)mModule).getFreqValue(list.getSlot(i)));
                    }
                    catch (ATException e)
                    {
                        // Inlines what setException does.
                        mReader.setLastError(e.getCode());
                        mReader.checkError();
                        ATLog.e(TAG, e, "ERROR. getFreqTable() - Failed to get frequency [%s]",
                            mReader.getLastError());
                        // A failure on any slot discards the partly filled list, so callers never
                        // receive a table with some frequencies missing.
                        throw e;
                    }
                }

                // Sorted after all frequencies are filled in, so the slot index i used above still
                // matches the unsorted order while the values are being set.
                list.sort();

                // Reached only after every slot query succeeded, so one resetError covers the two
                // word reads and all slot reads.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getFreqTable() - [%s]", list.ToString());
            return list;
        }

        /// <summary>
        /// Only the table word from the list is sent. Per-slot frequencies held in the list are not
        /// written to the module.
        /// </summary>
        public sealed override void setFreqTable(FreqTableList table)
        {
            // Read before assertAction, so a null table throws NullReferenceException rather than
            // an ATException.
            long tableWord = table.getTable();

            assertAction();

            lock (mModule)
            {
                // Only the table word read before the lock is sent. The getTable call before
                // assertAction means a null table fails before any error code is recorded.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setFreqTable(tableWord);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setFreqTable([%s]) - Failed to set frequency table [%s]",
                        table.ToString(), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setFreqTable([%s])", table.ToString());
        }

        public sealed override SelectFlag getSelectFlag()
        {
            // NotUsed is only the initial value. The result is either the module's code mapped
            // through EnumExtension.valueOf, or the method throws.
            var flag = SelectFlag.NotUsed;

            assertAction();

            lock (mModule)
            {
                try
                {
                    flag =
                        (SelectFlag)EnumExtension.valueOf(typeof(SelectFlag),
                            ((ATModuleRfidUhfATM)mModule).getSelectFalg());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectFlag() - Failed to get select flag [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectFlag() - [{0}]", flag);
            return flag;
        }

        public sealed override void setSelectFlag(SelectFlag flag)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setSelectFlag(EnumExtension.getCode(flag));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectFlag({0}) - Failed to set select flag [{1}]", flag,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSelectFlag({0})", flag);
        }

        public sealed override SessionFlag getSessionFlag()
        {
            // AB is only the initial value. It is replaced by the mapped session flag, or the
            // method throws.
            var flag = SessionFlag.AB;

            assertAction();

            lock (mModule)
            {
                try
                {
                    flag =
                        (SessionFlag)EnumExtension.valueOf(typeof(SessionFlag),
                            ((ATModuleRfidUhfATM)mModule).getSessionFalg());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSessionFlag() - Failed to get session flag [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSessionFlag() - [{0}]", flag);
            return flag;
        }

        public sealed override void setSessionFlag(SessionFlag flag)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setSessionFlag(EnumExtension.getCode(flag));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSessionFlag({0}) - Failed to set session flag [{1}]", flag,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSessionFlag({0})", flag);
        }

        public sealed override SessionTarget getSessionTarget()
        {
            // S0 is only the initial value, overwritten by the mapped module code on success.
            var target = SessionTarget.S0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    target =
                        (SessionTarget)EnumExtension.valueOf(typeof(SessionTarget),
                            ((ATModuleRfidUhfATM)mModule).getSessionTarget());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSessionTarget() - Failed to get session target [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSessionTarget() - [{0}]", target);
            return target;
        }

        public sealed override void setSessionTarget(SessionTarget target)
        {
            assertAction();

            lock (mModule)
            {
                // The target is converted with EnumExtension.getCode, and getSessionTarget reads
                // it back through EnumExtension.valueOf.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setSessionTarget(EnumExtension.getCode(target));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSessionTarget({0}) - Failed to set session target [{1}]",
                        target, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSessionTarget({0})", target);
        }

        public sealed override bool getSelectMask6cEnabled(int index)
        {
            var enabled = false;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // index is passed to the module without a range check in this class. The same
                    // holds for every per-index select mask method below.
                    enabled = ((ATModuleRfidUhfATM)mModule).getMask6cUsed(index) > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cEnabled({0}) - Failed to get mask 6c enabled [{1}]",
                        index, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cEnabled({0}) - [{1}]", index, enabled);
            return enabled;
        }

        public sealed override void setSelectMask6cEnabled(int index, bool enabled)
        {
            assertAction();

            lock (mModule)
            {
                // Sends 1 for enabled and 0 for disabled for this index only. The other mask
                // fields of the index are left as they are.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cUsed(index, enabled ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG,
                        e, "ERROR. setSelectMask6cEnabled({0}, {1}) - Failed to set mask 6c enabled [{2}]",
                        index, enabled, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cEnabled({0}, {1})", index, enabled);
        }

        public sealed override Mask6cTarget getSelectMask6cTarget(int index)
        {
            var target = Mask6cTarget.SL;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Mapped with EnumExtension.valueOf as in the other enum getters. SL is only
                    // the starting value.
                    target = (Mask6cTarget)EnumExtension.valueOf(typeof(Mask6cTarget),
                        ((ATModuleRfidUhfATM)mModule).getMask6cTarget(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e,
                        "ERROR. getSelectMask6cTarget({0}) - Failed to get mask 6c target [{1}]", index,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cTarget({0}) - [{1}]", index, target);
            return target;
        }

        public sealed override void setSelectMask6cTarget(int index, Mask6cTarget target)
        {
            assertAction();

            lock (mModule)
            {
                // The target enum becomes its code through EnumExtension.getCode before it is
                // sent.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cTarget(index, EnumExtension.getCode(target));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e,
                        "ERROR. setSelectMask6cTarget({0}, {1}) - Failed to set mask 6c target [{2}]",
                        index, target, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cTarget({0}, {1})", index, target);
        }

        public sealed override Mask6cAction getSelectMask6cAction(int index)
        {
            var action = Mask6cAction.AB;

            assertAction();

            lock (mModule)
            {
                try
                {
                    action =
                        (Mask6cAction)EnumExtension.valueOf(typeof(Mask6cAction),
                            ((ATModuleRfidUhfATM)mModule).getMask6cAction(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cAction({0}) - Failed to get mask 6c action [{1}]",
                        index, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cAction({0}) - [{1}]", index, action);
            return action;
        }

        public sealed override void setSelectMask6cAction(int index, Mask6cAction action)
        {
            assertAction();

            lock (mModule)
            {
                // Writes only the action of this index. Use setSelectMask6c to write all fields of
                // an index in one locked sequence.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cAction(index, EnumExtension.getCode(action));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG,
                        e, "ERROR. setSelectMask6cAction({0}, {1}) - Failed to set mask 6c action [{2}]",
                        index, action, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cAction({0}, {1})", index, action);
        }

        public sealed override BankType getSelectMask6cBank(int index)
        {
            var bank = BankType.EPC;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Example: a module code that maps to BankType.Reserved is returned as
                    // BankType.EPC, while codes for the other banks pass through unchanged.
                    bank = (BankType)EnumExtension.valueOf(typeof(BankType),
                        ((ATModuleRfidUhfATM)mModule).getMask6cBank(index));
                    // RFU is never reported as a mask bank; it is shown as EPC. This matches the
                    // setters, which also turn RFU into EPC.
                    if (bank == BankType.Reserved) bank = BankType.EPC;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cBank({0}) - Failed to get mask 6c bank [{1}]",
                        index, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cBank({0}) - [{1}]", index, bank);
            return bank;
        }

        public sealed override void setSelectMask6cBank(int index, BankType bank)
        {
            assertAction();

            lock (mModule)
            {
                // RFU is replaced by EPC before sending, so the module is never given the RFU bank
                // code for a select mask.
                if (bank == BankType.Reserved) bank = BankType.EPC;

                // Because bank is reassigned before this block, both the error log and the success
                // log show EPC when Reserved was passed in.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cBank(index, EnumExtension.getCode(bank));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6cBank({0}, {1}) - Failed to set mask 6c bank [{2}]",
                        index, bank, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cBank({0}, {1})", index, bank);
        }

        public sealed override int getSelectMask6cOffset(int index)
        {
            var offset = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Returned as the module reports it, with no unit conversion in this class.
                    offset = ((ATModuleRfidUhfATM)mModule).getMask6cOffset(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cOffset({0}) - Failed to get mask 6c offset [{1}]",
                        index, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cOffset({0}) - [{1}]", index, offset);
            return offset;
        }

        public sealed override void setSelectMask6cOffset(int index, int offset)
        {
            assertAction();

            lock (mModule)
            {
                // Offset is passed unchanged. It is not checked against the pattern length or the
                // bank size.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cOffset(index, offset);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6cOffset({0}, {1}) - Failed to set mask 6c offset [{2}]",
                        index, offset, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cOffset({0}, {1})", index, offset);
        }

        public sealed override Mask6cPattern getSelectMask6cPattern(int index)
        {
            Mask6cPattern pattern = null;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // The module returns the pattern and its length as one key/value pair, the
                    // same type getSelectMask6c stores in pattern_by_length, and Mask6cPattern is
                    // built from that pair.
                    pattern = new Mask6cPattern(((ATModuleRfidUhfATM)mModule).getMask6cPattern(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cPattern({0}) - Failed to get mack 6c pattern [{1}]",
                        index, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cPattern({0}) - [{1}]", index, pattern);
            return pattern;
        }

        public sealed override void setSelectMask6cPattern(int index, Mask6cPattern pattern)
        {
            assertAction();

            lock (mModule)
            {
                // Pattern and length go to the module as separate arguments. A null pattern throws
                // NullReferenceException inside the try, and the ATException catch does not handle
                // it.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cPattern(index, pattern.getPattern(), pattern.getLength());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e,
                        "ERROR. setSelectMask6cPattern({0}, [{1}]) - Failed to set mask 6c pattern [{2}]",
                        index, pattern, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cPattern({0}, [{1}])", index, pattern);
        }

        /// <summary>
        /// Reads every part of mask index in separate module calls under one lock, so no other
        /// thread can change the mask halfway through. The defaults written here are always
        /// overwritten or the method throws; they are never returned.
        /// </summary>
        public sealed override SelectMask6cParam getSelectMask6c(int index)
        {
            var used = false;
            var target = Mask6cTarget.SL;
            var action = Mask6cAction.AB;
            var bank = BankType.EPC;
            var offset = 16;
            KeyValuePair<string, int> pattern_by_length;
            SelectMask6cParam param = null;

            // The cast runs before assertAction. A null mModule casts to null without error, and
            // assertAction then reports InvalidModule.
            var moduleRfid = (ATModuleRfidUhfATM)mModule;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // The used flag is read first, through a direct cast of mModule. The remaining
                    // reads use the moduleRfid local, which refers to the same object.
                    used = ((ATModuleRfidUhfATM)mModule).getMask6cUsed(index) > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c used [{1}]", index,
                        mReader.getLastError());
                    throw e;
                }

                try
                {
                    target = (Mask6cTarget)EnumExtension.valueOf(typeof(Mask6cTarget),
                        moduleRfid.getMask6cTarget(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c target [{1}]", index,
                        mReader.getLastError());
                    throw e;
                }

                try
                {
                    action = (Mask6cAction)EnumExtension.valueOf(typeof(Mask6cAction),
                        moduleRfid.getMask6cAction(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c action [{1}]",
                        index, mReader.getLastError());
                    throw e;
                }

                try
                {
                    bank = (BankType)EnumExtension.valueOf(typeof(BankType),
                        moduleRfid.getMask6cBank(index));
                    // Normalised the same way as in getSelectMask6cBank.
                    if (bank == BankType.Reserved) bank = BankType.EPC;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c bank [{1}]", index,
                        mReader.getLastError());
                    throw e;
                }

                try
                {
                    offset = moduleRfid.getMask6cOffset(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c offset [{1}]",
                        index, mReader.getLastError());
                    throw e;
                }

                try
                {
                    // pattern_by_length is declared without a value. The code that uses it is
                    // reachable only after this assignment succeeds, because the catch rethrows.
                    pattern_by_length = moduleRfid.getMask6cPattern(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c pattern [{1}]",
                        index, mReader.getLastError());
                    throw e;
                }

                // A single resetError covers all six reads and runs only when every one of them
                // succeeded.
                mReader.resetError();
            }

            // Built outside the lock, from values already read.
            param = new SelectMask6cParam(
                used, target, action, bank, offset, pattern_by_length
            );

            // The logged param holds the normalised bank, so a Reserved code from the module
            // appears here as EPC.
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6c({0}) - [{1}]", index, param);
            return param;
        }

        /// <summary>
        /// Writes each mask field in turn. If one field fails, the fields written before it stay
        /// applied, so the module may hold a mix of old and new values for this index.
        /// </summary>
        public sealed override void setSelectMask6c(int index, SelectMask6cParam param)
        {
            // Only the action state is checked. The fields of param are not validated before the
            // first module write.
            assertAction();

            lock (mModule)
            {
                var moduleRfid = (ATModuleRfidUhfATM)mModule;

                try
                {
                    // param is first dereferenced here. A null param throws NullReferenceException
                    // after assertAction has passed, and the ATException catches do not handle it.
                    moduleRfid.setMask6cUsed(index, param.isUsed() ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c used [{2}]",
                        index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    moduleRfid.setMask6cTarget(index, EnumExtension.getCode(param.getTarget()));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c target [{2}]",
                        index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    moduleRfid.setMask6cAction(index, EnumExtension.getCode(param.getAction()));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c action [{2}]",
                        index, param, mReader.getLastError());
                    throw e;
                }

                // Example of a partial write: if setMask6cBank fails, used, target and action
                // already hold the new values, while bank, offset and pattern keep their old ones.
                try
                {
                    var bank = param.getBank();
                    // Same RFU to EPC replacement as in setSelectMask6cBank.
                    if (bank == BankType.Reserved) bank = BankType.EPC;
                    moduleRfid.setMask6cBank(index, EnumExtension.getCode(bank));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c bank [{2}]",
                        index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    moduleRfid.setMask6cOffset(index, param.getOffset());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c offset [{2}]",
                        index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    moduleRfid.setMask6cPattern(index, param.getPattern(), param.getLength());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e,
                        "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c pattern [{2}]",
                        index, param, mReader.getLastError());
                    throw e;
                }

                // Reached only after all six writes succeeded.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6c({0}, [{1}])", index, param);
        }

        public sealed override int getEpcMaskCount()
        {
            var count = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Read from the module on each call. Nothing here tracks how many masks
                    // addEpcMask has added.
                    count = ((ATModuleRfidUhfATM)mModule).getEpcMaskCount();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getEpcMaskCount() - Failed to get rfid version [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getEpcMaskCount() - [{0}]", count);
            return count;
        }

        public sealed override bool getEpcMaskMatchMode()
        {
            var enabled = false;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Any positive value counts as enabled. The setter below writes 1 or 0.
                    enabled = ((ATModuleRfidUhfATM)mModule).getEpcMaskMatchMode() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getEpcMaskMatchMode() - Failed to get epc mask match mode [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getEpcMaskMatchMode() - [{0}]", enabled);
            return enabled;
        }

        public sealed override void setEpcMaskMatchMode(bool enabled)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setEpcMaskMatchMode(enabled ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e,
                        "ERROR. setEpcMaskMatchMode({0}) - Failed to set epc mask match mode [{1}]", enabled,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setEpcMaskMatchMode({0})", enabled);
        }

        public sealed override void clearEpcMask()
        {
            assertAction();

            lock (mModule)
            {
                // A single module command. No EPC mask state is cached in this class, so nothing
                // local needs clearing.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).clearEpcMask();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. clearEpcMask() - Failed to clear epc mask [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. clearEpcMask()");
        }

        public sealed override void addEpcMask(EpcMaskParam param)
        {
            assertAction();

            lock (mModule)
            {
                // Arguments are offset, length and pattern, in that order, the same order
                // getEpcMask unpacks from the module's list.
                try
                {
                    ((ATModuleRfidUhfATM)mModule).addEpcMask(param.getOffset(), param.getLength(),
                        param.getPattern());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. addEpcMask([{0}]) - Failed to add epc mask [{1}]", param,
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. addEpcMask([{0}])", param);
        }

        /// <summary>
        /// Unlike the other accessors, this has no assertAction, so it also runs while an action is
        /// in progress.
        /// </summary>
        public sealed override EpcMaskParam getEpcMask(int index)
        {
            List<object> mask = null;
            EpcMaskParam param;

            // Without assertModule, a null mModule is not reported as InvalidModule. In C#, lock
            // on a null reference throws ArgumentNullException.
            lock (mModule)
            {
                try
                {
                    mask = ((ATModuleRfidUhfATM)mModule).getEpcMask(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getEpcMask({0}) - Failed to get epc mask [{1}]", index,
                        mReader.getLastError());
                    throw e;
                }

                // resetError runs before the list is unpacked, so a cast failure below, or a list
                // with fewer than three elements, leaves the last error cleared.
                mReader.resetError();
            }

            // The module returns an untyped list of offset, length and pattern in that order. The
            // casts throw InvalidCastException if the element types differ.
            param = new EpcMaskParam((
                int)mask[0], (int)mask[1], (string)mask[2]
            );

            // The pattern string is logged in clear text as part of param.
            ATLog.i(TAG, LEVEL, "INFO. getEpcMask({0}) - [{1}]", index, param);
            return param;
        }

        /// <summary>
        /// Only link profile 1 exists. It is reported without asking the module.
        /// </summary>
        public sealed override int getCurrentLinkProfile()
        {
            var profile = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // A constant, with no module call and no module state read.
                    profile = 1;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getCurrentLinkProfile() - Failed to get current Link Profile [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getCurrentLinkProfile() - [{0}]", profile);
            return profile;
        }

        /// <summary>
        /// Any index other than 1 throws RESULT_NOT_SUPPORTED. Index 1 is accepted without sending
        /// anything to the module.
        /// </summary>
        public sealed override void setCurrentLinkProfile(int index)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    // setException runs twice on this path, once here and once in the catch below,
                    // so the reader's error check also runs twice.
                    if (index != 1)
                    {
                        var e = new ATException(ResultCode.NotSupported);
                        setException(e);
                        throw e;
                    }
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setCurrentLinkProfile({0}) - Failed to set current link profile", index);
                    throw e;
                }

                // Only index 1 reaches this line. It clears the last error and changes nothing on
                // the module.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setCurrentLinkProfile({0})", index);
        }

        public sealed override int getDefaultLinkProfile()
        {
            var profile = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Returns the same fixed profile 1 as getCurrentLinkProfile, without asking
                    // the module.
                    profile = 1;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getDefaultLinkProfile() - Failed to get default Link Profile [{0}]",
                        mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getDefaultLinkProfile() - [{0}]", profile);
            return profile;
        }

        /// <summary>
        /// Same rule as setCurrentLinkProfile: only 1 is accepted, and nothing is sent to the
        /// module.
        /// </summary>
        public sealed override void setDefaultLinkProfile(int index)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    // As in setCurrentLinkProfile, a rejected index runs setException here and
                    // again in the catch before the exception reaches the caller.
                    if (index != 1)
                    {
                        var e = new ATException(ResultCode.NotSupported);
                        setException(e);
                        throw e;
                    }
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setDefaultLinkProfile({0}) - Failed to set default link profile", index);
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setDefaultLinkProfile({0})", index);
        }

        public sealed override int getCwDelay()
        {
            // No assertAction, as with the other always-unsupported accessors, so the result does
            // not depend on the action state.
            throw new ATException(ResultCode.NotSupported);
        }

        public sealed override void setCwDelay(int time)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        #endregion

        #endregion

        #region ATM Event

        /// <summary>
        /// Called by the module for each tag it reports. It forwards the tag straight to the
        /// registered listeners on the module's calling thread.
        /// </summary>
        public void onReadTag(string tag, object parameters)
        {
            mListeners.generateRfidUhfReadTag(this, tag, parameters);

            // The log is written after the listeners return, so a listener that throws stops it
            // from being written.
            ATLog.i(TAG, LEVEL, "INFO. onReadTag([{0}])", tag);
        }

        /// <summary>
        /// The module's ActionType is mapped through ActionUtil.getAction before listeners see it.
        /// </summary>
        public void onAccessResult(ResultCode code, ActionType action, string epc, string data, object parameters)
        {
            // The log shows the module's ActionType as received, not the mapped value that the
            // listeners were given.
            mListeners.generateRfidUhfAccessResult(this, code, ActionUtil.getAction(action), epc, data, parameters);

            ATLog.i(TAG, LEVEL, "INFO. onAccessResult({0}, {1}, [{2}], [{3}])", code, action, epc, data);
        }

        public void onPowerGainChanged(int power, object parameters)
        {
            // Nothing here touches mPowerRange, which holds the allowed range rather than the
            // current gain.
            mListeners.generateRfidUhfPowerGainChangedEventArgs(this, power, parameters);

            ATLog.i(TAG, LEVEL, "INFO. onPowerGainChanged({0})", power);
        }

        #endregion

        #region Protected

        /// <summary>
        /// Fails with RESULT_NOT_CREATED when there is no module, and with RESULT_NOT_SUPPORTED
        /// when the module type is NONE. In both cases the reader's last error is set first, so
        /// callers that catch the exception can return mReader.getLastError().
        /// </summary>
        protected void assertModule()
        {
            if (mModule == null)
            {
                // The code is ResultCode.InvalidModule. It is stored before the throw so that
                // callers catching the exception can return mReader.getLastError().
                mReader.setLastError(ResultCode.InvalidModule);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to invalid module object");
                throw new ATException(ResultCode.InvalidModule);
            }

            // getType is called only once mModule is known to be non-null.
            if (mModule.getType() == ModuleRfidUhfType.None)
            {
                mReader.setLastError(ResultCode.NotSupported);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to not supported");
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// Guards every configuration call and every start command. It fails with
        /// RESULT_IN_OPERATION while the reader reports any action other than NONE, so settings
        /// cannot change during an inventory or tag access. It also sets the reader's last error
        /// before throwing.
        /// </summary>
        protected void assertAction()
        {
            assertModule();

            // Only ActionState.Stop counts as idle. Every other state, including Inventory6c and
            // each access state, throws InOperation.
            if (mReader.getAction() != ActionState.Stop)
            {
                mReader.setLastError(ResultCode.InOperation);
                ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation");
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// Prepares the module for a single tag access (read, write, lock, permalock, kill). The
        /// order matters. First the current continuous-mode setting is saved into
        /// mIsContinuousMode. Then continuous mode is switched off. Then the access password is
        /// loaded. Only after all three succeed is the reader's action state set. If any step
        /// throws, the action state stays NONE, so later calls are not blocked by
        /// RESULT_IN_OPERATION.
        /// </summary>
        protected void setAction(ActionState action, string password)
        {
            // Cast once into a local, and all three steps below use the same reference.
            var module = (ATModuleRfidUhfATM)mModule;

            // A null or empty password is normalised through StringUtil.getNull before it is sent,
            // so the module sees one form for "no password".
            password = StringUtil.getNull(password);

            try
            {
                // The saved flag is what checkError writes back when the access fails to start. If
                // this line moved after setContinuousMode(0), the saved value would always read as
                // disabled and the user's setting would be lost.
                mIsContinuousMode = module.getContinuousMode() > 0;
            }
            catch (ATException e)
            {
                // The first two failure paths call the reader's checkError directly. On the first,
                // continuous mode has not been changed yet, and on the second the change itself
                // failed, so there is nothing to write back.
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to get continuous mode",
                    EnumExtension.toString(action), maskPassword(password));
                // A fresh ATException carries the code left by mReader.checkError, which may
                // differ from the module's original code.
                throw new ATException(mReader.getLastError());
            }

            try
            {
                module.setContinuousMode(0);
            }
            catch (ATException e)
            {
                // A failure here still leaves mIsContinuousMode holding the value read just above.
                // The action state is not set, so the next call is not blocked.
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e,
                    "ERROR. setAction({0}, [{1}]) - Failed to disable continuous mode",
                    EnumExtension.toString(action), maskPassword(password));
                throw new ATException(mReader.getLastError());
            }

            try
            {
                module.setAccessPassword(password);
            }
            catch (ATException e)
            {
                mReader.setLastError(e.getCode());
                // This path uses this class's checkError, because continuous mode is already off
                // at this point. It writes back the value saved above before the reader's check
                // runs.
                checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to set access password",
                    EnumExtension.toString(action), maskPassword(password));
                // The last error is read after checkError. If the restore failed, the restore's
                // code is thrown here instead of the password error.
                throw new ATException(mReader.getLastError());
            }

            // Set last, so a failure in any earlier step never leaves the reader marked busy.
            mReader.setAction(action);
        }

        /// <summary>
        /// Used only after setAction has already switched continuous mode off and the access failed
        /// to start. It writes the saved mode back, then lets the reader evaluate the error. If the
        /// restore itself fails, the restore's error code replaces the access error in the value
        /// returned.
        /// </summary>
        protected ResultCode checkError()
        {
            // Example: if continuous mode was on when setAction ran, mIsContinuousMode is true and
            // 1 is written back. If it was off, 0 is written and the mode stays off.
            try
            {
                ((ATModuleRfidUhfATM)mModule).setContinuousMode(mIsContinuousMode ? 1 : 0);
            }
            catch (ATException e)
            {
                // The restore's code replaces the access error before the reader's check. The
                // original start error then remains visible only in the log line that the caller
                // wrote before calling this method.
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. checkError() - Failed to restore continuous mode");
                return mReader.getLastError();
            }

            // Reached when the restore succeeded. The returned code is whatever last error the
            // reader holds after its own check.
            mReader.checkError();
            // The access error recorded by the caller is still the last error when the reader's
            // check runs, so the returned code reflects that error as the check left it.
            return mReader.getLastError();
        }

        /// <summary>
        /// Common failure path for the getters and setters. It records the module's error code on
        /// the reader and runs the reader's error check before the caller logs and rethrows the
        /// same exception.
        /// </summary>
        protected void setException(ATException e)
        {
            // This method neither logs nor throws. Each caller logs and then rethrows the same
            // exception itself.
            mReader.setLastError(e.getCode());
            mReader.checkError();
        }

        #endregion

        /// <summary>
        /// Null or empty input is returned unchanged, so logs can tell "no password" apart from a
        /// masked one. Any other value, whatever its length, becomes eight asterisks.
        /// </summary>
        private static string maskPassword(string password)
        {
            // Example: "abc" and "123456789" both log as eight asterisks, so the log never shows
            // the password's length.
            return StringUtil.isNullOrEmpty(password) ? password : "********";
        }
    }
}
