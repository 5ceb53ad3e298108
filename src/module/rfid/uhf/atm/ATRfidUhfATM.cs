/*
 * Adapts an RFID UHF module object to the ATRfidUhf reader API. Each public call first checks that
 * a module exists and, for most calls, that the reader's action is Stop; it then locks mModule,
 * makes the module call, and records the result on mReader as the last error. Tag access
 * operations (read, write, lock, perma-lock, kill) run through setAction: it saves the module's
 * continuous mode and switches it off, loads the access password, and only then marks the reader
 * busy. On a failed start, checkError restores the saved continuous mode. Events raised by the
 * module come back through the three listener methods and are forwarded to mListeners.
 */
using System;
using System.Collections.Generic;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.device;
using com.draderio.lib.diagnostics;
using com.draderio.lib.types;
using com.draderio.lib.module.rfid.uhf.module;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.module.rfid.uhf.module.atm;
using com.draderio.lib.module.rfid.uhf.types;

namespace com.draderio.lib.module.rfid.uhf.atm
{
    /// <summary>
    /// Serves as both the reader-facing driver and the event listener handed to its own module, so
    /// module callbacks land in onReadTag, onAccessResult and onPowerGainChanged. Two error styles
    /// are used. Action methods return a ResultCode. Property getters and setters throw ATException
    /// after recording the code on mReader. Every module call is cast to ATModuleRfidUhfATM, which
    /// the constructor guarantees by building mModule with that type.
    /// </summary>
    sealed public class ATRfidUhfATM : ATRfidUhf, ATModuleRfidUhf.IModuleRfidUhfEventListener
    {
        /// <summary>
        /// Cached power limits. The field stays null until initMoudle or getPowerRange reads them
        /// from the module. After that, the module is not asked again.
        /// </summary>
        private PowerRange mPowerRange;
        /// <summary>
        /// Cached module version. The empty string means "not yet read", which is what getVersion
        /// tests for.
        /// </summary>
        private string mVersion;
        /// <summary>
        /// The continuous-mode setting that was in effect before the last access operation.
        /// setAction writes it and checkError reads it back to restore the module. It holds its
        /// constructor value until the first setAction.
        /// </summary>
        private bool mIsContinuousMode;

        /// <summary>
        /// Builds the module for the given type on the reader's protocol. The caches start empty,
        /// so the first initMoudle call fills them.
        /// </summary>
        public ATRfidUhfATM(ModuleRfidUhfType type, IReader reader) : base(reader)
        {
            TAG = typeof(ATRfidUhfATM).Name;
            // Passing this as the third argument registers the driver as the module's event
            // listener. This is how tag reads and access results reach the listener methods below.
            mModule = new ATModuleRfidUhfATM(type, reader.getProtocol(), this);
            mPowerRange = null;
            mVersion = "";
            mIsContinuousMode = true;
        }

        /// <summary>
        /// Prepares the driver after connection. It fills the two caches only if they are still
        /// null, so a repeat call reuses them and only re-runs setFccOnOffTime. One catch block
        /// covers all three steps. Any ATException from them gives false, and nothing is rethrown
        /// to the caller.
        /// </summary>
        sealed public override bool initMoudle()
        {
            try
            {
                if (mPowerRange == null)
                {
                    // The module returns the power limits as a pair. Key and Value are passed to
                    // PowerRange in that order.
                    var pair = ((ATModuleRfidUhfATM)mModule).getPowerGainRange();
                    mPowerRange = new PowerRange(pair.Key, pair.Value);
                }

                if (mTxOnOffTime == null)
                {
                    // The raw region code is mapped to GlobalBandType through
                    // EnumExtension.valueOf. The resulting TxOnOffTime supplies the min/max bounds
                    // that setInventoryTime and setIdleTime check against. It is built only here,
                    // and only once.
                    int region = ((ATModuleRfidUhfATM)mModule).getRegion();
                    mTxOnOffTime = new TxOnOffTime((GlobalBandType)EnumExtension.valueOf(typeof(GlobalBandType), region));
                }

                // Runs on every call, even when both caches were already filled. It comes after
                // the mTxOnOffTime block, so that object exists by this point unless its
                // construction threw.
                setFccOnOffTime();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. initReader() - Failed to get power range");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts a 6C inventory. It does not go through setAction, so the continuous mode and
        /// access password are left as they are. A start failure therefore uses mReader.checkError
        /// rather than the local checkError, because there is no saved continuous mode to put back.
        /// </summary>
        sealed public override ResultCode inventory6c()
        {
            try
            {
                // assertAction throws if the module is missing or unsupported, or if another
                // action is running. It stores the matching code on mReader first, which is why
                // the catch can simply return getLastError.
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, "ERROR. inventory6c() - Failed to assert action");
                return mReader.getLastError();
            }
            lock (mModule)
            {
                // The reader is marked busy before the module is asked to start. If the start
                // fails, the action is put back to Stop, so a failed start does not leave the
                // reader stuck in Inventory6c.
                mReader.setAction(ActionState.Inventory6c);
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).inventory());
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. inventory6c() - Failed to start inventory");
                    mReader.checkError();
                    mReader.setAction(ActionState.Stop);
                    return mReader.getLastError();
                }
                // Clears the recorded error only after a successful start. On the failure path the
                // error code stays readable through getLastError.
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. inventory6c()");
            return ResultCode.NoError;
        }

        /// <summary>
        /// 6B inventory is not available on this module. The method returns NotSupported without
        /// touching the module or the reader's action state.
        /// </summary>
        sealed public override ResultCode inventory6b()
        {
            ATLog.e(TAG, "ERROR. inventory6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /// <summary>
        /// Starts a 6C memory read of length units from offset in the given bank. No tag data comes
        /// back from this method. Access outcomes, with their epc and data, reach callers through
        /// onAccessResult. The password is never logged and appears as "****" in every message.
        /// </summary>
        sealed public override ResultCode readMemory6c(BankType bank, int offset, int length, string password)
        {
            try
            {
                // Must run before setAction. Otherwise a second access request while one is
                // running would overwrite the saved continuous mode and password.
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to assert action", bank, offset, length, "****");
                return mReader.getLastError();
            }
            lock (mModule)
            {
                try
                {
                    // Saves and disables continuous mode, loads the password, then sets the
                    // ReadMemory6c action. If this throws, setAction has already stored the error
                    // code on mReader.
                    setAction(ActionState.ReadMemory6c, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to set action", bank, offset, length, "****");
                    return mReader.getLastError();
                }
                // BankType is sent as its numeric code. The module's return code becomes the
                // reader's last error and is checked straight after.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).readMemory(bank.getCode(), offset, length));
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to start read memory", bank, offset, length, "****");
                    // Stop is set before checkError. The reader therefore leaves the busy state
                    // even if restoring continuous mode fails and checkError returns that restore
                    // error instead.
                    mReader.setAction(ActionState.Stop);
                    return checkError();
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. readMemory6c({0}, {1}, {2}, [{3}])", bank, offset, length, "****");
            return ResultCode.NoError;
        }

        /// <summary>
        /// 6B memory reads are not available on this module. The method always returns NotSupported
        /// and sends nothing to the module.
        /// </summary>
        sealed public override ResultCode readMemory6b(int offset, int length, string password)
        {
            password = StringUtil.getNull(password);
            ATLog.e(TAG, "ERROR. readMemory6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /// <summary>
        /// Starts a 6C memory write of data at offset in the given bank. It follows the same
        /// sequence as readMemory6c: assertAction, then setAction with the WriteMemory6c state,
        /// then the module call, with the same rollback on failure. The written result is reported
        /// later through onAccessResult.
        /// </summary>
        sealed public override ResultCode writeMemory6c(BankType bank, int offset, string data, string password)
        {
            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to assert action", bank, offset, data, "****");
                return mReader.getLastError();
            }
            lock (mModule)
            {
                try
                {
                    // Continuous mode is switched off and the access password is loaded before the
                    // write is issued. A failure here returns the code that setAction recorded.
                    setAction(ActionState.WriteMemory6c, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to set action", bank, offset, data, "****");
                    return mReader.getLastError();
                }
                // The data string is passed to the module unchanged, with no length or format
                // check at this level.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).writeMemory(bank.getCode(), offset, data));
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to start write memory", bank, offset, data, "****");
                    mReader.setAction(ActionState.Stop);
                    // Restores the saved continuous mode and returns the resulting last error. If
                    // the restore itself fails, that error is the one returned.
                    return checkError();
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. writeMemory6c({0}, {1}, [{2}], [{3}])", bank, offset, data, "****");
            return ResultCode.NoError;
        }

        /// <summary>
        /// 6B memory writes are not available on this module. The method always returns
        /// NotSupported and sends nothing to the module.
        /// </summary>
        sealed public override ResultCode writememory6b(int offet, string data, string password)
        {
            password = StringUtil.getNull(password);
            ATLog.e(TAG, "ERROR. writememory6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /// <summary>
        /// The action sent to the module is the lock bits only, and the mask is the lock bits OR
        /// the unlock bits. For example, lock bits 0x0C with unlock bits 0x03 give action 0x0C and
        /// mask 0x0F.
        /// </summary>
        sealed public override ResultCode lock6c(Lock6cParam param, string password)
        {
            // When a bit is set in both the lock and unlock values, the action keeps it, so that
            // area ends up locked. For example, lock 0x04 with unlock 0x04 gives action 0x04 and
            // mask 0x04.
            int action = param.getLock();
            int unlock = param.getUnlock();
            int mask = action | unlock;
            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. lock6c([{0}], [{1}]) - Failed to assert action", param, "****");
                return mReader.getLastError();
            }
            // Runs the same busy-state and continuous-mode steps as the memory operations, using
            // the Lock action state.
            lock (mModule)
            {
                try
                {
                    setAction(ActionState.Lock, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. lock6c([{0}], [{1}]) - Failed to set action", param, "****");
                    return mReader.getLastError();
                }
                // The arguments are in the order (action, mask), using the values computed
                // above.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).Lock(action, mask));
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. lock6c([{0}], [{1}]) - Fialed to start lock", param, "****");
                    mReader.setAction(ActionState.Stop);
                    // After the action is reset to Stop, checkError restores the continuous mode
                    // saved by setAction and supplies the return code.
                    return checkError();
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. lock6c([{0}], [{1}])", param, "****");
            return ResultCode.NoError;
        }

        /// <summary>
        /// Starts a 6C perma-lock. The single value from the parameter is used as both the mask and
        /// the action, so every selected bit is both enabled and set. For example, 0x30 becomes
        /// permaLock(0x30, 0x30).
        /// </summary>
        sealed public override ResultCode permaLock6c(PermaLock6cParam param, string password)
        {
            int maskAction = param.getPermalock();
            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. permaLock6c([{0}], [{1}]) - Failed to assert action", param, "****");
                return mReader.getLastError();
            }
            lock (mModule)
            {
                try
                {
                    // Uses the PermaLock action state. Continuous mode is saved and disabled
                    // before the command goes out.
                    setAction(ActionState.PermaLock, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. permaLock6c([{0}], [{1}]) - Failed to set action", param, "****");
                    return mReader.getLastError();
                }
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).permaLock(maskAction, maskAction));
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. permaLock6c([{0}], [{1}]) - Fialed to start lock", param, "****");
                    mReader.setAction(ActionState.Stop);
                    return checkError();
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. permaLock6c([{0}], [{1}])", param, "****");
            return ResultCode.NoError;
        }

        /// <summary>
        /// 6B locking is not available on this module. The method always returns NotSupported and
        /// sends nothing to the module.
        /// </summary>
        sealed public override ResultCode lock6b(Lock6bParam param, string password)
        {
            password = StringUtil.getNull(password);
            ATLog.e(TAG, "ERROR. lock6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /// <summary>
        /// Starts a 6C kill. The same password string is used twice: setAction loads it as the
        /// access password, and kill receives it directly.
        /// </summary>
        sealed public override ResultCode kill6c(string password)
        {
            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. kill6c([{0}]) - Failed to assert action", "****");
                return mReader.getLastError();
            }
            lock (mModule)
            {
                try
                {
                    // A failure in setAction returns early, before the kill command is sent to the
                    // module.
                    setAction(ActionState.Kill, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. kill6c([{0}]) - Failed to set action", "****");
                    return mReader.getLastError();
                }
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).kill(password));
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. kill6c([{0}]) - Failed to start kill", "****");
                    mReader.setAction(ActionState.Stop);
                    return checkError();
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. kill6c([{0}])", "****");
            return ResultCode.NoError;
        }

        /// <summary>
        /// Asks the module to stop the current action. It uses assertModule rather than
        /// assertAction, so it is accepted while an action is running, which is the only time it
        /// has anything to stop.
        /// </summary>
        sealed public override ResultCode stop()
        {
            try
            {
                assertModule();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, "ERROR. stop() - Failed to assert module");
                return mReader.getLastError();
            }
            lock (mModule)
            {
                // On success this method does not change mReader's action itself, and it does not
                // restore the continuous mode saved by setAction.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).stopAction());
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. stop() - Failed to stop action");
                    // The failure path uses mReader.checkError, not the local checkError, so no
                    // continuous-mode restore happens here.
                    mReader.checkError();
                    return mReader.getLastError();
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. stop()");
            return ResultCode.NoError;
        }

        /// <summary>
        /// Returns the cached version once it is non-empty. The busy check and the module call
        /// happen only on the first successful read. After that, the cached string is returned even
        /// while an action is running.
        /// </summary>
        sealed public override string getVersion()
        {
            if (StringUtil.isNullOrEmpty(mVersion))
            {
                assertAction();
                lock (mModule)
                {
                    try
                    {
                        mVersion = ((ATModuleRfidUhfATM)mModule).getVersion();
                    }
                    catch (ATException e)
                    {
                        // setException records the module's code on mReader before the same
                        // exception is rethrown. This matches every getter and setter below.
                        setException(e);
                        ATLog.e(TAG, e, "ERROR. getVersion() - Failed to get rfid uhf version [{0}]", mReader.getLastError().toString());
                        throw e;
                    }
                    mReader.resetError();
                }
            }
            ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", mVersion);
            return mVersion;
        }

        /// <summary>
        /// Shares its cache with initMoudle. Whichever runs first fills mPowerRange, and the other
        /// then returns the cached object without contacting the module.
        /// </summary>
        sealed public override PowerRange getPowerRange()
        {
            if (mPowerRange == null)
            {
                assertAction();
                lock (mModule)
                {
                    try
                    {
                        var pair = ((ATModuleRfidUhfATM)mModule).getPowerGainRange();
                        mPowerRange = new PowerRange(pair.Key, pair.Value);
                    }
                    catch (ATException e)
                    {
                        setException(e);
                        ATLog.e(TAG, e, "ERROR. getPowerRange() - Failed to get power [{0}]", mReader.getLastError().toString());
                        throw e;
                    }
                    mReader.resetError();
                }
            }
            ATLog.i(TAG, LEVEL, "INFO. getPowerRange() - [{0}]", mPowerRange);
            return mPowerRange;
        }

        /// <summary>
        /// Reads the current power gain from the module on every call, with no caching. This sets
        /// the pattern for the property accessors below. assertAction throws if the reader is busy.
        /// The module call runs under the mModule lock. Any ATException is recorded through
        /// setException and rethrown. The last error is cleared only on success.
        /// </summary>
        sealed public override int getPower()
        {
            int power = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    // The 0 initial value is never returned, because a failed read rethrows
                    // instead of falling through.
                    power = ((ATModuleRfidUhfATM)mModule).getPowerGain();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getPower() - Failed to get power [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getPower() - [{0}]", power);
            return power;
        }

        /// <summary>
        /// Writes the power gain as given. No range check against mPowerRange is done at this
        /// level, so the value goes to the module unchanged.
        /// </summary>
        sealed public override void setPower(int power)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setPowerGain(power);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setPower({0}) - Failed to set power [{1}]", power, mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setPower({0})", power);
        }

        /// <summary>
        /// The module reports the mode as an integer. Any value above 0 counts as enabled, so 1 and
        /// 2 both give true.
        /// </summary>
        sealed public override bool getContinuousMode()
        {
            bool enabled = false;
            assertAction();
            lock (mModule)
            {
                try
                {
                    enabled = ((ATModuleRfidUhfATM)mModule).getContinuousMode() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setContinuousMode() - Failed to get continuous mode [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setContinuousMode() - [{0}]", enabled);
            return enabled;
        }

        /// <summary>
        /// Sends 1 for true and 0 for false. mIsContinuousMode is not updated here; setAction
        /// refreshes it from the module before each access operation.
        /// </summary>
        sealed public override void setContinuousMode(bool enabled)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setContinuousMode(enabled ? 0x01 : 0x00);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setContinuousMode({0}) - Failed to set continuous mode [{1}]", enabled, mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setContinuousMode({0})", enabled);
        }

        /// <summary>
        /// Reads the access password stored in the module. The value is returned to the caller but
        /// logged only as "****".
        /// </summary>
        sealed public override string getAccessPassword()
        {
            string password = "";
            assertAction();
            lock (mModule)
            {
                try
                {
                    password = ((ATModuleRfidUhfATM)mModule).getAccessPassword();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getAccessPassword() - Failed to get access password [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getAccessPassword() - [{0}]", "****");
            return password;
        }

        /// <summary>
        /// Loads an access password into the module. setAction makes the same module call itself
        /// before every access operation, so a value set here is replaced by the next access
        /// operation's password.
        /// </summary>
        sealed public override void setAccessPassword(string password)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setAccessPassword(password);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setAccessPassword([{0}]) - Failed to set access password [{1}]", "****", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setAccessPassword([{0}])", "****");
        }

        /// <summary>
        /// Maps the module's region code to GlobalBandType through EnumExtension.valueOf. The Korea
        /// initializer is never returned, because a failure rethrows.
        /// </summary>
        sealed public override GlobalBandType getGlobalBand()
        {
            GlobalBandType band = GlobalBandType.Korea;
            assertAction();
            lock (mModule)
            {
                try
                {
                    int value = ((ATModuleRfidUhfATM)mModule).getRegion();
                    band = (GlobalBandType)EnumExtension.valueOf(typeof(GlobalBandType), value);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getGlobalBand() - Failed to get global band [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getGlobalBand() - [{0}]", band);
            return band;
        }

        /// <summary>
        /// Changes the module's region only when the caller's password equals GLOBAL_BAND_PWD.
        /// mTxOnOffTime is built from the region only in initMoudle, so the on/off limits used by
        /// setInventoryTime and setIdleTime come from the region read there.
        /// </summary>
        sealed public override void setGlobalBand(GlobalBandType band, string password)
        {
            assertAction();
            // The password check runs after assertAction and before taking the lock. A mismatch
            // throws InvalidPassword without setting mReader's last error and without reaching the
            // module.
            if (!GLOBAL_BAND_PWD.Equals(password))
            {
                ATLog.e(TAG, "ERROR. invalid password - {0}", "****");
                throw new ATException(ResultCode.InvalidPassword);
            }
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setRegion(band.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setGlobalBand({0}) - Failed to set global band [{1}]", band.toString(), mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setGlobalBand({0})", band.toString());
        }

        /// <summary>
        /// Any value above 0 from the module means RSSI reporting is on.
        /// </summary>
        sealed public override bool getReportRssi()
        {
            bool enabled = false;
            assertAction();
            lock (mModule)
            {
                try
                {
                    enabled = ((ATModuleRfidUhfATM)mModule).getReportRssi() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getReportRssi() - Failed to get report rssi [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getReportRssi() - [{0}]", enabled);
            return enabled;
        }

        /// <summary>
        /// Sends 1 to enable RSSI reporting and 0 to disable it.
        /// </summary>
        sealed public override void setReportRssi(bool enabled)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setReportRssi(enabled ? 0x01 : 0x00);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setReportRssi({0}) - Failed to set report rssi [{1}]", enabled, mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setReportRssi({0})", enabled);
        }

        /// <summary>
        /// Reads the module's operation time as a raw integer. No unit conversion is done here.
        /// </summary>
        sealed public override int getOperationTime()
        {
            int time = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    time = ((ATModuleRfidUhfATM)mModule).getOperationTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getOperationTime() - Failed to get operation time [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getOperationTime() - [{0}]", time);
            return time;
        }

        /// <summary>
        /// Sends the value to the module as given, with no range check at this level.
        /// </summary>
        sealed public override void setOperationTime(int time)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setOperationTime(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setOperationTime({0}) - Failed to set operation time [{1}]", time, mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setOperationTime({0})", time);
        }

        /// <summary>
        /// Reads the inventory time from the module. setInventoryTime also records it into
        /// mTxOnOffTime, but this getter always asks the module rather than reading that copy.
        /// </summary>
        sealed public override int getInventoryTime()
        {
            int time = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    time = ((ATModuleRfidUhfATM)mModule).getInventoryTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getInventoryTime() - Failed to get inventory time [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getInventoryTime() - [{0}]", time);
            return time;
        }

        /// <summary>
        /// Accepts only times within mTxOnOffTime's on-time bounds, inclusive at both ends. For
        /// example, with min 100 and max 400, both 100 and 400 pass and 401 throws
        /// InvalidParameter. The bound check runs inside the lock and does not set mReader's last
        /// error.
        /// </summary>
        sealed public override void setInventoryTime(int time)
        {
            assertAction();
            lock (mModule)
            {
                if (mTxOnOffTime.onTimeMax() < time || mTxOnOffTime.onTimeMin() > time)
                {
                    ATException e = new ATException(ResultCode.InvalidParameter);
                    ATLog.e(TAG, e, "ERROR. setInventoryTime({0}) - [min:{1}, max:{2}]", time, mTxOnOffTime.onTimeMin(), mTxOnOffTime.onTimeMax());
                    throw e;
                }
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setInventoryTime(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setInventoryTime({0}) - Failed to set inventory time [{1}]", time, mReader.getLastError().toString());
                    throw e;
                }
                // The new on-time is recorded in mTxOnOffTime only after the module accepted it. A
                // rejected value therefore never reaches the local copy.
                mTxOnOffTime.setOnTimeFCC(time);
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setInventoryTime({0})", time);
        }

        /// <summary>
        /// Reads the idle time from the module on every call. The copy stored in mTxOnOffTime is
        /// not consulted.
        /// </summary>
        sealed public override int getIdleTime()
        {
            int time = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    time = ((ATModuleRfidUhfATM)mModule).getIdleTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getIdleTime() - Failed to get idle time [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getIdleTime() - [{0}]", time);
            return time;
        }

        /// <summary>
        /// Mirrors setInventoryTime, but checks against the off-time bounds, inclusive at both
        /// ends. An out-of-range value throws InvalidParameter before the module is contacted.
        /// </summary>
        sealed public override void setIdleTime(int time)
        {
            assertAction();
            lock (mModule)
            {
                if (mTxOnOffTime.offTimeMax() < time || mTxOnOffTime.offTimeMin() > time)
                {
                    ATException e = new ATException(ResultCode.InvalidParameter);
                    ATLog.e(TAG, e, "ERROR. setIdleTime({0}) - [min:{1}, max:{2}]", time, mTxOnOffTime.offTimeMin(), mTxOnOffTime.offTimeMax());
                    throw e;
                }
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setIdleTime(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setIdleTime({0}) - Failed to set idle time [{1}]", time, mReader.getLastError());
                    throw e;
                }
                // Records the accepted off-time in mTxOnOffTime after the module call succeeds.
                mTxOnOffTime.setOffTimeFCC(time);
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setIdleTime({0})", time);
        }

        /// <summary>
        /// Tag-count limits are not available on this module. Unlike the action methods, the
        /// property accessors report this by throwing ATException with NotSupported rather than
        /// returning a code.
        /// </summary>
        sealed public override int getLimitTagCount()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        sealed public override void setLimitTagCount(int count)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// Same-tag report time is not available on this module. Both its getter and setter throw
        /// NotSupported.
        /// </summary>
        sealed public override int getSameTagReportTime()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        sealed public override void setSameTagReportTime(int time)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// Any value above 0 from the module means report mode is enabled.
        /// </summary>
        sealed public override bool getReportMode()
        {
            bool enabled = false;
            assertAction();
            lock (mModule)
            {
                try
                {
                    enabled = ((ATModuleRfidUhfATM)mModule).getReportMode() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getReportMode() - Failed to get report mode [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getReportMode() - [{0}]", enabled);
            return enabled;
        }

        /// <summary>
        /// Sends 1 or 0 for the report-mode flag.
        /// </summary>
        sealed public override void setReportMode(bool enabled)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setReportMode(enabled ? 0x01 : 0x00);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setReportMode({0}) - Failed to set report mode [{1}]", enabled, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setReportMode({0})", enabled);
        }

        /// <summary>
        /// TID read length is not available on this module. Both its getter and setter throw
        /// NotSupported.
        /// </summary>
        sealed public override int getReadTidLength()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        sealed public override void setReadTidLength(int length)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// Maps the module's algorithm code to AlgorithmType through EnumExtension.valueOf. The
        /// FixedQ initializer is never returned on failure, because the exception is rethrown.
        /// </summary>
        sealed public override AlgorithmType getAlgorithmType()
        {
            AlgorithmType algorithm = AlgorithmType.FixedQ;
            assertAction();
            lock (mModule)
            {
                try
                {
                    algorithm = (AlgorithmType)EnumExtension.valueOf(typeof(AlgorithmType), ((ATModuleRfidUhfATM)mModule).getAlgorithm());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getAlgorithmType() - Failed to get algorithm type [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getAlgorithmType() - [{0}]", algorithm);
            return algorithm;
        }

        /// <summary>
        /// Sends the enum's code, so the value the module stores is type.getCode(), not the enum's
        /// ordinal.
        /// </summary>
        sealed public override void setAlgorithmType(AlgorithmType type)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setAlgorithm(type.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setAlgorithmType({0}) - Failed to set algorithm type [{1}]", type, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setAlgorithmType({0})", type);
        }

        /// <summary>
        /// Reads the starting Q value from the module. No check against getMinQ or getMaxQ is made.
        /// </summary>
        sealed public override int getStartQ()
        {
            int q = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    q = ((ATModuleRfidUhfATM)mModule).getStartQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getStartQ() - Failed to get start Q [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getStartQ() - [{0}]", q);
            return q;
        }

        /// <summary>
        /// Writes the start Q as given. Consistency with min and max Q is left to the module.
        /// </summary>
        sealed public override void setStartQ(int value)
        {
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
                    ATLog.e(TAG, e, "ERROR. setStartQ({0}) - Failed to set start Q [{1}]", value, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setStartQ({0})", value);
        }

        /// <summary>
        /// Reads the minimum Q value from the module.
        /// </summary>
        sealed public override int getMinQ()
        {
            int q = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    q = ((ATModuleRfidUhfATM)mModule).getMinQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getMinQ() - Failed to get min Q [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getMinQ() - [{0}]", q);
            return q;
        }

        /// <summary>
        /// Writes the minimum Q as given.
        /// </summary>
        sealed public override void setMinQ(int value)
        {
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
                    ATLog.e(TAG, e, "ERROR. setMinQ({0}) - Failed to set min Q [{1}]", value, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setMinQ({0})", value);
        }

        /// <summary>
        /// Reads the maximum Q value from the module.
        /// </summary>
        sealed public override int getMaxQ()
        {
            int q = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    q = ((ATModuleRfidUhfATM)mModule).getMaxQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getMaxQ() - Failed to get max Q [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getMaxQ() - [{0}]", q);
            return q;
        }

        /// <summary>
        /// Writes the maximum Q as given.
        /// </summary>
        sealed public override void setMaxQ(int value)
        {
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
                    ATLog.e(TAG, e, "ERROR. setMaxQ({0}) - Failed to set max Q [{1}]", value, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setMaxQ({0})", value);
        }

        /// <summary>
        /// Builds a FreqTableList in three stages, all under one lock. First it reads the table and
        /// mask words from the module. Then it asks the module for the frequency of each listed
        /// slot. Finally it sorts the list. A failure at any stage throws before the list is
        /// returned, so callers never get a partially filled table.
        /// </summary>
        sealed public override FreqTableList getFreqTable()
        {
            long table = 0;
            long mask = 0;
            FreqTableList list = null;
            assertAction();
            lock (mModule)
            {
                try
                {
                    table = ((ATModuleRfidUhfATM)mModule).getFreqTable();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getFreqTable() - Failed to get frequency table [{0}]", mReader.getLastError());
                    throw e;
                }
                try
                {
                    mask = ((ATModuleRfidUhfATM)mModule).getFreqTableMask();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getFreqTable() - Failed to get frequency mask table [{0}]", mReader.getLastError());
                    throw e;
                }
                // The list's count and slot numbers come from FreqTableList's reading of the two
                // words. The loop below asks the module only for the slots the list reports.
                list = new FreqTableList(table, mask);
                for (int i = 0; i < list.getCount(); i++)
                {
                    try
                    {
                        list.setFrequency(i, ((ATModuleRfidUhfATM)mModule).getFreqValue(list.getSlot(i)));
                    }
                    catch (ATException e)
                    {
                        // Same recording steps as setException, written out inline. The code is
                        // stored on mReader and checkError runs before the rethrow.
                        mReader.setLastError(e.getCode());
                        mReader.checkError();
                        ATLog.e(TAG, e, "ERROR. getFreqTable() - Failed to get frequency [{0}]", mReader.getLastError());
                        throw e;
                    }
                }
                // Sorting happens after all frequencies are filled, so each slot keeps its own
                // frequency while the entries are reordered.
                list.sort();
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getFreqTable() - [{0}]", list.ToString());
            return list;
        }

        /// <summary>
        /// Sends only the table word from the list. The mask and the per-slot frequencies read by
        /// getFreqTable are not written back.
        /// </summary>
        sealed public override void setFreqTable(FreqTableList table)
        {
            long value = table.getTable();
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setFreqTable(value);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setFreqTable([{0}]) - Failed to set frequency table [{1}]", table.ToString(), mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setFreqTable([{0}])", table.ToString());
        }

        /// <summary>
        /// Maps the module's select-flag code to SelectFlag through EnumExtension.valueOf. The
        /// module method is called as getSelectFalg.
        /// </summary>
        sealed public override SelectFlag getSelectFlag()
        {
            SelectFlag flag = SelectFlag.NotUsed;
            assertAction();
            lock (mModule)
            {
                try
                {
                    flag = (SelectFlag)EnumExtension.valueOf(typeof(SelectFlag), ((ATModuleRfidUhfATM)mModule).getSelectFalg());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectFlag() - Failed to get select flag [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSelectFlag() - [{0}]", flag);
            return flag;
        }

        /// <summary>
        /// Sends the SelectFlag code to the module.
        /// </summary>
        sealed public override void setSelectFlag(SelectFlag flag)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setSelectFlag(flag.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectFlag({0}) - Failed to set select flag [{1}]", flag, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectFlag({0})", flag);
        }

        /// <summary>
        /// Maps the module's session-flag code to SessionFlag. The module method is called as
        /// getSessionFalg.
        /// </summary>
        sealed public override SessionFlag getSessionFlag()
        {
            SessionFlag flag = SessionFlag.AB;
            assertAction();
            lock (mModule)
            {
                try
                {
                    flag = (SessionFlag)EnumExtension.valueOf(typeof(SessionFlag), ((ATModuleRfidUhfATM)mModule).getSessionFalg());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSessionFlag() - Failed to get session flag [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSessionFlag() - [{0}]", flag);
            return flag;
        }

        /// <summary>
        /// Sends the SessionFlag code to the module.
        /// </summary>
        sealed public override void setSessionFlag(SessionFlag flag)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setSessionFlag(flag.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSessionFlag({0}) - Failed to set session flag [{1}]", flag, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSessionFlag({0})", flag);
        }

        /// <summary>
        /// Maps the module's session-target code to SessionTarget. The S0 initializer applies only
        /// until the module answers.
        /// </summary>
        sealed public override SessionTarget getSessionTarget()
        {
            SessionTarget target = SessionTarget.S0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    target = (SessionTarget)EnumExtension.valueOf(typeof(SessionTarget), ((ATModuleRfidUhfATM)mModule).getSessionTarget());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSessionTarget() - Failed to get session target [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSessionTarget() - [{0}]", target);
            return target;
        }

        /// <summary>
        /// Sends the SessionTarget code to the module.
        /// </summary>
        sealed public override void setSessionTarget(SessionTarget target)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setSessionTarget(target.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSessionTarget({0}) - Failed to set session target [{1}]", target, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSessionTarget({0})", target);
        }

        /// <summary>
        /// index picks one of the module's 6C select-mask entries and is passed through without a
        /// bounds check. Any value above 0 means the entry is in use.
        /// </summary>
        sealed public override bool getSelectMask6cEnabled(int index)
        {
            bool enabled = false;
            assertAction();
            lock (mModule)
            {
                try
                {
                    enabled = ((ATModuleRfidUhfATM)mModule).getMask6cUsed(index) > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cEnabled({0}) - Failed to get mask 6c enabled [{1}]", index, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cEnabled({0}) - [{1}]", index, enabled);
            return enabled;
        }

        /// <summary>
        /// Sends 1 or 0 as the use flag for the mask entry at index.
        /// </summary>
        sealed public override void setSelectMask6cEnabled(int index, bool enabled)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cUsed(index, enabled ? 0x01 : 0x00);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6cEnabled({0}, {1}) - Failed to set mask 6c enabled [{2}]", index, enabled, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cEnabled({0}, {1})", index, enabled);
        }

        /// <summary>
        /// Maps the target code of the mask entry at index to Mask6cTarget.
        /// </summary>
        sealed public override Mask6cTarget getSelectMask6cTarget(int index)
        {
            Mask6cTarget target = Mask6cTarget.SL;
            assertAction();
            lock (mModule)
            {
                try
                {
                    target = (Mask6cTarget)EnumExtension.valueOf(typeof(Mask6cTarget), ((ATModuleRfidUhfATM)mModule).getMask6cTarget(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cTarget({0}) - Failed to get mask 6c target [{1}]", index, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cTarget({0}) - [{1}]", index, target);
            return target;
        }

        /// <summary>
        /// Sends the target code for the mask entry at index.
        /// </summary>
        sealed public override void setSelectMask6cTarget(int index, Mask6cTarget target)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cTarget(index, target.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6cTarget({0}, {1}) - Failed to set mask 6c target [{2}]", index, target, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cTarget({0}, {1})", index, target);
        }

        /// <summary>
        /// Maps the action code of the mask entry at index to Mask6cAction.
        /// </summary>
        sealed public override Mask6cAction getSelectMask6cAction(int index)
        {
            Mask6cAction action = Mask6cAction.AB;
            assertAction();
            lock (mModule)
            {
                try
                {
                    action = (Mask6cAction)EnumExtension.valueOf(typeof(Mask6cAction), ((ATModuleRfidUhfATM)mModule).getMask6cAction(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cAction({0}) - Failed to get mask 6c action [{1}]", index, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cAction({0}) - [{1}]", index, action);
            return action;
        }

        /// <summary>
        /// Sends the action code for the mask entry at index.
        /// </summary>
        sealed public override void setSelectMask6cAction(int index, Mask6cAction action)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cAction(index, action.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6cAction({0}, {1}) - Failed to set mask 6c action [{2}]", index, action, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cAction({0}, {1})", index, action);
        }

        /// <summary>
        /// A Reserved bank reported by the module is returned as EPC. Callers of this getter never
        /// see Reserved, and setSelectMask6cBank applies the same substitution on the way in.
        /// </summary>
        sealed public override BankType getSelectMask6cBank(int index)
        {
            BankType bank = BankType.EPC;
            assertAction();
            lock (mModule)
            {
                try
                {
                    bank = (BankType)EnumExtension.valueOf(typeof(BankType), ((ATModuleRfidUhfATM)mModule).getMask6cBank(index));
                    if (bank == BankType.Reserved)
                    {
                        bank = BankType.EPC;
                    }
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cBank({0}) - Failed to get mask 6c bank [{1}]", index, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cBank({0}) - [{1}]", index, bank);
            return bank;
        }

        /// <summary>
        /// A Reserved bank is swapped for EPC before sending, so the module is never asked to mask
        /// on Reserved through this method or setSelectMask6c.
        /// </summary>
        sealed public override void setSelectMask6cBank(int index, BankType bank)
        {
            assertAction();
            lock (mModule)
            {
                if (bank == BankType.Reserved)
                {
                    bank = BankType.EPC;
                }
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cBank(index, bank.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6cBank({0}, {1}) - Failed to set mask 6c bank [{2}]", index, bank, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cBank({0}, {1})", index, bank);
        }

        /// <summary>
        /// Reads the bit offset of the mask entry at index as a raw integer.
        /// </summary>
        sealed public override int getSelectMask6cOffset(int index)
        {
            int offset = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    offset = ((ATModuleRfidUhfATM)mModule).getMask6cOffset(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cOffset({0}) - Failed to get mask 6c offset [{1}]", index, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cOffset({0}) - [{1}]", index, offset);
            return offset;
        }

        /// <summary>
        /// Writes the offset for the mask entry at index as given.
        /// </summary>
        sealed public override void setSelectMask6cOffset(int index, int offset)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cOffset(index, offset);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6cOffset({0}, {1}) - Failed to set mask 6c offset [{2}]", index, offset, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cOffset({0}, {1})", index, offset);
        }

        /// <summary>
        /// Wraps the module's pattern pair in a new Mask6cPattern. A failed read throws, so null is
        /// never returned.
        /// </summary>
        sealed public override Mask6cPattern getSelectMask6cPattern(int index)
        {
            Mask6cPattern pattern = null;
            assertAction();
            lock (mModule)
            {
                try
                {
                    pattern = new Mask6cPattern(((ATModuleRfidUhfATM)mModule).getMask6cPattern(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cPattern({0}) - Failed to get mack 6c pattern [{1}]", index, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cPattern({0}) - [{1}]", index, pattern);
            return pattern;
        }

        /// <summary>
        /// The pattern string and its length travel separately. The module receives whatever
        /// getLength reports, with no check against the string here.
        /// </summary>
        sealed public override void setSelectMask6cPattern(int index, Mask6cPattern pattern)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cPattern(index, pattern.getPattern(), pattern.getLength());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6cPattern({0}, [{1}]) - Failed to set mask 6c pattern [{2}]", index, pattern, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6cPattern({0}, [{1}])", index, pattern);
        }

        /// <summary>
        /// Reads all six fields of one mask entry in a fixed order: used, target, action, bank,
        /// offset, pattern. All reads happen under one lock, so no other locked call can change the
        /// module in between. The local initial values, such as offset 16, are only placeholders.
        /// Each is either overwritten or the method throws.
        /// </summary>
        sealed public override SelectMask6cParam getSelectMask6c(int index)
        {
            bool mUsed = false;
            Mask6cTarget mTarget = Mask6cTarget.SL;
            Mask6cAction mAction = Mask6cAction.AB;
            BankType mBank = BankType.EPC;
            int mOffset = 16;
            KeyValuePair<string, int> pattern;
            SelectMask6cParam param = null;
            ATModuleRfidUhfATM lbModule = (ATModuleRfidUhfATM)mModule;
            assertAction();
            lock (mModule)
            {
                try
                {
                    mUsed = ((ATModuleRfidUhfATM)mModule).getMask6cUsed(index) > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c used [{1}]", index, mReader.getLastError());
                    throw e;
                }
                try
                {
                    mTarget = (Mask6cTarget)EnumExtension.valueOf(typeof(Mask6cTarget), lbModule.getMask6cTarget(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c target [{1}]", index, mReader.getLastError());
                    throw e;
                }
                try
                {
                    mAction = (Mask6cAction)EnumExtension.valueOf(typeof(Mask6cAction), lbModule.getMask6cAction(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c action [{1}]", index, mReader.getLastError());
                    throw e;
                }
                try
                {
                    mBank = (BankType)EnumExtension.valueOf(typeof(BankType), lbModule.getMask6cBank(index));
                    // Applies the same Reserved-to-EPC substitution as getSelectMask6cBank, so the
                    // assembled parameter never carries Reserved.
                    if (mBank == BankType.Reserved)
                    {
                        mBank = BankType.EPC;
                    }
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c bank [{1}]", index, mReader.getLastError());
                    throw e;
                }
                try
                {
                    mOffset = lbModule.getMask6cOffset(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c offset [{1}]", index, mReader.getLastError());
                    throw e;
                }
                try
                {
                    pattern = lbModule.getMask6cPattern(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c pattern [{1}]", index, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            // The parameter is built outside the lock from values already copied out of the
            // module.
            param = new SelectMask6cParam(mUsed, mTarget, mAction, mBank, mOffset, pattern);
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6c({0}) - [{1}]", index, param);
            return param;
        }

        /// <summary>
        /// Writes the six fields of a mask entry in a fixed order: used, target, action, bank,
        /// offset, pattern. There is no rollback. If a later write fails, the fields written before
        /// it stay changed in the module while the exception propagates.
        /// </summary>
        sealed public override void setSelectMask6c(int index, SelectMask6cParam param)
        {
            assertAction();
            lock (mModule)
            {
                ATModuleRfidUhfATM lbModule = (ATModuleRfidUhfATM)mModule;
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cUsed(index, param.isUsed() ? 0x01 : 0x00);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c used [{2}]", index, param, mReader.getLastError());
                    throw e;
                }
                try
                {
                    lbModule.setMask6cTarget(index, param.getTarget().getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c target [{2}]", index, param, mReader.getLastError());
                    throw e;
                }
                try
                {
                    lbModule.setMask6cAction(index, param.getAction().getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c action [{2}]", index, param, mReader.getLastError());
                    throw e;
                }
                try
                {
                    // A Reserved bank in the parameter is sent as EPC, matching
                    // setSelectMask6cBank.
                    BankType mBank = param.getBank();
                    if (mBank == BankType.Reserved)
                    {
                        mBank = BankType.EPC;
                    }
                    lbModule.setMask6cBank(index, mBank.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c bank [{2}]", index, param, mReader.getLastError());
                    throw e;
                }
                try
                {
                    lbModule.setMask6cOffset(index, param.getOffset());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c offset [{2}]", index, param, mReader.getLastError());
                    throw e;
                }
                try
                {
                    lbModule.setMask6cPattern(index, param.getPattern(), param.getLength());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c pattern [{2}]", index, param, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectMask6c({0}, [{1}])", index, param);
        }

        /// <summary>
        /// EPC mask lists are not available on this module. This accessor and the five after it
        /// always throw ATException with NotSupported.
        /// </summary>
        sealed public override int getEpcMaskCount()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        sealed public override bool getEpcMaskMatchMode()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        sealed public override void setEpcMaskMatchMode(bool enabled)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        sealed public override void clearEpcMask()
        {
            throw new ATException(ResultCode.NotSupported);
        }

        sealed public override void addEpcMask(EpcMaskParam param)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        sealed public override EpcMaskParam getEpcMask(int index)
        {
            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// Reads the index of the link profile the module is currently using.
        /// </summary>
        sealed public override int getCurrentLinkProfile()
        {
            int index = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    index = ((ATModuleRfidUhfATM)mModule).getCurrentLinkProfile();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getCurrentLinkProfile() - Failed to get current Link Profile [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getCurrentLinkProfile() - [{0}]", index);
            return index;
        }

        /// <summary>
        /// Sends the link profile index as given. No check against the available profiles is made
        /// here.
        /// </summary>
        sealed public override void setCurrentLinkProfile(int index)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setCurrentLinkProfile(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setCurrentLinkProfile({0}) - Failed to set current link profile", index);
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setCurrentLinkProfile({0})", index);
        }

        /// <summary>
        /// Reads the index of the module's default link profile.
        /// </summary>
        sealed public override int getDefaultLinkProfile()
        {
            int index = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    index = ((ATModuleRfidUhfATM)mModule).getDefaultLinkProfile();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getDefaultLinkProfile() - Failed to get default Link Profile [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getDefaultLinkProfile() - [{0}]", index);
            return index;
        }

        /// <summary>
        /// Sends the default link profile index as given.
        /// </summary>
        sealed public override void setDefaultLinkProfile(int index)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setDefaultLinkProfile(index);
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

        /// <summary>
        /// Reads the module's CW delay as a raw integer.
        /// </summary>
        sealed public override int getCwDelay()
        {
            int value = 0;
            assertAction();
            lock (mModule)
            {
                try
                {
                    value = ((ATModuleRfidUhfATM)mModule).getCwDelay();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getCwDelay() - Failed to get CW delay [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. getCwDelay() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes the CW delay as given, with no range check at this level.
        /// </summary>
        sealed public override void setCwDelay(int time)
        {
            assertAction();
            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setCwDelay(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setCwDelay({0}) - Failed to set CW delay", time);
                    throw e;
                }
                mReader.resetError();
            }
            ATLog.i(TAG, LEVEL, "INFO. setCwDelay({0})", time);
        }

        /// <summary>
        /// Called by the module for each tag read. It forwards the tag and its parameters to every
        /// registered listener, then logs. It takes no lock on mModule and does not check the
        /// reader's action state.
        /// </summary>
        public void onReadTag(string tag, object parameters)
        {
            mListeners.generateRfidUhfReadTag(this, tag, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onReadTag([{0}])", tag);
        }

        /// <summary>
        /// Called by the module when an access operation finishes. The module's ActionType is
        /// converted through ActionUtil.getAction before listeners see it. This is where read data
        /// and write outcomes reach callers, since the access methods return only a start code.
        /// </summary>
        public void onAccessResult(ResultCode code, ActionType action, string epc, string data, object parameters)
        {
            mListeners.generateRfidUhfAccessResult(this, code, ActionUtil.getAction(action), epc, data, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onAccessResult({0}, {1}, [{2}], [{3}])", code, action, epc, data);
        }

        /// <summary>
        /// Forwards power-gain change notifications from the module to listeners. mPowerRange and
        /// any other cached values are left as they are.
        /// </summary>
        public void onPowerGainChanged(int power, object parameters)
        {
            mListeners.generateRfidUhfPowerGainChangedEventArgs(this, power, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onPowerGainChanged({0})", power);
        }

        /// <summary>
        /// Checks that the module can be used. A null module is reported as InvalidModule, and a
        /// module of type None as NotSupported. In both cases the code is stored on mReader before
        /// the exception is thrown, so callers that catch it can read the code back.
        /// </summary>
        protected void assertModule()
        {
            if (mModule == null)
            {
                mReader.setLastError(ResultCode.InvalidModule);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to invalid module object");
                throw new ATException(ResultCode.InvalidModule);
            }
            if (mModule.getType() == ModuleRfidUhfType.None)
            {
                mReader.setLastError(ResultCode.NotSupported);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to not supported");
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// Adds to assertModule the rule that the reader must be idle. Any action state other than
        /// Stop records InOperation and throws. Everything except stop() and the cached getters
        /// goes through this check.
        /// </summary>
        protected void assertAction()
        {
            assertModule();
            if (mReader.getAction() != ActionState.Stop)
            {
                mReader.setLastError(ResultCode.InOperation);
                ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation");
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// Prepares the module for a tag access operation in a fixed order. It saves the current
        /// continuous mode into mIsContinuousMode, switches continuous mode off, loads the access
        /// password, and only then sets the reader's action. Because the action is set last, a
        /// failure at any step leaves the reader in its previous state, which assertAction has
        /// already confirmed as Stop.
        /// </summary>
        protected void setAction(ActionState action, string password)
        {
            ATModuleRfidUhfATM lbModule = (ATModuleRfidUhfATM)mModule;
            password = StringUtil.getNull(password);
            try
            {
                // Must come before the mode is disabled. Otherwise the saved value would always be
                // 0, and checkError would restore the wrong setting.
                mIsContinuousMode = lbModule.getContinuousMode() > 0;
            }
            catch (ATException e)
            {

                // Nothing has changed on the module yet, so there is nothing to restore. Only the
                // code is recorded before a new ATException carrying it is thrown.
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to get continuous mode", action.toString(), "****");
                throw new ATException(mReader.getLastError());
            }
            try
            {
                lbModule.setContinuousMode(0);
            }
            catch (ATException e)
            {
                // If disabling fails, the module's mode is presumed unchanged, so
                // mReader.checkError is used without a restore step.
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to disable continuous mode", action.toString(), "****");
                throw new ATException(mReader.getLastError());
            }
            try
            {
                lbModule.setAccessPassword(password);
            }
            catch (ATException e)
            {
                mReader.setLastError(e.getCode());
                // Continuous mode has already been switched off at this point, so the local
                // checkError runs to switch it back to the saved value. If that restore fails, its
                // code replaces the password error, and that is the code the thrown exception
                // carries.
                checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to set access password", action.toString(), "****");
                throw new ATException(mReader.getLastError());
            }
            mReader.setAction(action);
        }

        /// <summary>
        /// Undoes setAction's continuous-mode change and returns the reader's last error. The
        /// returned code is the operation's error if the restore succeeds, or the restore's own
        /// error if it fails. For example, a read that failed with code A followed by a restore
        /// failing with code B returns B. mReader.checkError runs on both paths.
        /// </summary>
        protected ResultCode checkError()
        {
            try
            {
                ((ATModuleRfidUhfATM)mModule).setContinuousMode(mIsContinuousMode ? 0x01 : 0x00);
            }
            catch (ATException e)
            {
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. checkError() - Failed to restore continuous mode");
                return mReader.getLastError();
            }
            mReader.checkError();
            return mReader.getLastError();
        }

        /// <summary>
        /// Records a module exception on mReader. Property methods call it before rethrowing, so
        /// getLastError reflects the failure the caller is about to see.
        /// </summary>
        protected void setException(ATException e)
        {
            mReader.setLastError(e.getCode());
            mReader.checkError();
        }
    }
}
