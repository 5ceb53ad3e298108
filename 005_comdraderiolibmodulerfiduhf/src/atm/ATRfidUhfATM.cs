/*
 * Adapts a UHF RFID reader API to one module object that it builds in the constructor and
 * registers itself with as the event listener. Almost every public call follows the same path:
 * check that the module exists and that the reader is idle, take a lock on the module, call the
 * module, record any failure code in the reader's last-error slot and rethrow it, or clear the
 * error on success. Tag access commands (read, write, lock, permanent lock, kill) first go through
 * setAction. setAction saves the module's continuous mode and turns it off, writes the access
 * password, and only then marks the reader busy. When the command fails, checkError writes the
 * saved continuous mode back. Module events (tags read, access results, power changes) are passed
 * on to the registered listeners. Several ISO 18000-6B, EPC mask, TID length and tag-count
 * features report MODULE_NOT_SUPPORTED instead of reaching the module.
 */
using System;
using System.Collections.Generic;

using com.draderio.lib.diagnostics;
using com.draderio.lib.device;
using com.draderio.lib.module.rfid.uhf.module;
using com.draderio.lib.module.rfid.uhf.module.atm;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.module.rfid.uhf.types;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.rfid.uhf.atm
{
    /// <summary>
    /// Serves as both the reader-facing implementation and the module's event listener, so the
    /// module built in the constructor calls back into onReadTag, onAccessResult and
    /// onPowerGainChanged on this same object.
    /// </summary>
    public class ATRfidUhfATM : ATRfidUhf, ATModuleRfidUhf.IModuleRfidUhfEventListener
    {
        /// <summary>
        /// Cached power range from the module. It stays null until initMoudle or getPowerRange
        /// fills it, and nothing in this class clears it afterwards.
        /// </summary>
        private PowerRange mPowerRange;
        /// <summary>
        /// Cached version string. getVersion treats null or empty as not yet read, so the module is
        /// queried only until one non-empty answer has been stored.
        /// </summary>
        private string mVersion;
        /// <summary>
        /// Continuous-mode state that setAction reads from the module just before forcing the mode
        /// off, so that checkError can write the same state back after a failed tag access.
        /// </summary>
        private bool mIsContinuousMode;

        /// <summary>
        /// The reader is handed to the base class, and its protocol object is what the module uses
        /// to talk to the hardware.
        /// </summary>
        public ATRfidUhfATM(ModuleRfidUhfType type, IReader reader) :
            base(reader)
        {
            TAG = typeof(ATRfidUhfATM).Name;
            // Passing this as the last argument makes this object the module's listener. Every
            // later call casts mModule back to ATModuleRfidUhfATM, so this must stay the concrete
            // module type.
            mModule = new ATModuleRfidUhfATM(type, reader.getProtocol(), this);
            
            mPowerRange = null;
            mVersion = "";
            // Starts as true so that a checkError run before any setAction would turn continuous
            // mode back on.
            mIsContinuousMode = true;
        }

        #region ATRfidUhf

        /// <summary>
        /// Loads the values that other methods depend on: the power range, and the TX on/off timing
        /// bounds that setInventoryTime and setIdleTime check against. Each value is fetched only
        /// if it is still null, so calling this again does not re-query them. Any ATException from
        /// the module is logged and turned into a false return instead of being thrown.
        /// </summary>
        public override bool initMoudle()
        {
            try
            {
                if (mPowerRange == null)
                {
                    var pair = ((ATModuleRfidUhfATM)mModule).getPowerGainRange();
                    mPowerRange = new PowerRange(pair.Key, pair.Value);
                }

                if (mTxOnOffTime == null)
                {
                    // The region code read from the module decides which band's on/off timing
                    // limits apply. Those limits then bound every later setInventoryTime and
                    // setIdleTime call.
                    var region = ((ATModuleRfidUhfATM)mModule).getRegion();
                    // The raw region number is turned into a GlobalBandType through
                    // EnumExtension.valueOf, and the band is what TxOnOffTime is built from.
                    mTxOnOffTime = new TxOnOffTime((GlobalBandType)com.draderio.lib.types.EnumExtension.valueOf(typeof(GlobalBandType), region));
                }

                // This runs on every call, including when both cached values were already present,
                // so the FCC on/off times are pushed each time initialisation is repeated.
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
        /// Starts an ISO 18000-6C inventory. Unlike the tag access commands it does not go through
        /// setAction, so continuous mode is left as configured and no access password is written.
        /// </summary>
        public override ResultCode inventory6c()
        {
            try
            {
                // assertAction has already stored its failure code in the reader before throwing,
                // which is why the catch block only has to return getLastError.
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, "ERROR. inventory6c() - Failed to assert action");
                return mReader.getLastError();
            }

            lock (mModule)
            {
                // The reader is marked InventoryISO before the module is told to start. If the
                // start is refused, the code below puts the reader back to Idle so that later
                // calls pass assertAction again.
                mReader.setAction(ActionState.InventoryISO);

                mReader.setLastError(((ATModuleRfidUhfATM)mModule).inventory());
                if (mReader.getLastError() != ResultCode.OK)
                {
                    ATLog.e(TAG, "ERROR. inventory6c() - Failed to start inventory");
                    // Only the reader's own error check runs here, because inventory never changed
                    // continuous mode and there is nothing to restore.
                    mReader.checkError();
                    mReader.setAction(ActionState.Idle);
                    return mReader.getLastError();
                }
                // On success the action stays InventoryISO when this method returns, so the next
                // call that uses assertAction is refused with MODULE_IN_OPERATIONS until the
                // action is changed elsewhere.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. inventory6c()");
            return ResultCode.OK;
        }

        /// <summary>
        /// Reports the 6B inventory as unsupported with a return code rather than an exception, and
        /// never touches the module.
        /// </summary>
        public override ResultCode inventory6b()
        {
            ATLog.e(TAG, "ERROR. inventory6b() - Failed to not supported method");
            return ResultCode.MODULE_NOT_SUPPORTED;
        }

        /// <summary>
        /// Reads a tag memory bank. The order is: assert idle, then under the lock run setAction
        /// (continuous mode off, password written, reader marked TagRead), then send the read.
        /// Passwords are always masked as four asterisks in the log lines, while bank, offset and
        /// length are logged as given.
        /// </summary>
        public override ResultCode readMemory6c(BankType bank, int offset, int length, string password)
        {
            try
            {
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
                    // setAction can fail at any of its three module steps. It records the failure
                    // code before throwing, so the catch block returns that stored code.
                    setAction(ActionState.TagRead, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to set action", bank, offset, length, "****");
                    return mReader.getLastError();
                }

                // The bank is sent as its numeric code. Offset and length are passed through
                // without range checks here.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).readMemory(bank.getCode(), offset, length));
                if (mReader.getLastError() != ResultCode.OK)
                {
                    ATLog.e(TAG, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to start read memory", bank, offset, length, "****");
                    // The reader is put back to Idle before checkError, so a refused read does not
                    // leave the reader looking busy.
                    mReader.setAction(ActionState.Idle);
                    // checkError writes the saved continuous mode back to the module and then
                    // returns the last error. If writing that mode fails, its code replaces the
                    // read failure in the value returned.
                    return checkError();
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. readMemory6c({0}, {1}, {2}, [{3}])", bank, offset, length, "****");
            return ResultCode.OK;
        }

        /// <summary>
        /// The password passes through StringUtil.getNull, but the method reports
        /// MODULE_NOT_SUPPORTED without contacting the module in any case.
        /// </summary>
        public override ResultCode readMemory6b(int offset, int length, string password)
        {
            password = StringUtil.getNull(password);
            ATLog.e(TAG, "ERROR. readMemory6b() - Failed to not supported method");
            return ResultCode.MODULE_NOT_SUPPORTED;
        }

        /// <summary>
        /// Writes data into a tag memory bank, using the same sequence as readMemory6c but marking
        /// the reader TagWrite. The data string is logged as given; only the password is masked.
        /// </summary>
        public override ResultCode writeMemory6c(BankType bank, int offset, string data, string password)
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
                    setAction(ActionState.TagWrite, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to set action", bank, offset, data, "****");
                    return mReader.getLastError();
                }

                // The data string goes to the module unchanged. Its format and its length in
                // relation to offset are left for the module to check.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).writeMemory(bank.getCode(), offset, data));
                if (mReader.getLastError() != ResultCode.OK)
                {
                    ATLog.e(TAG, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to start write memory", bank, offset, data, "****");
                    mReader.setAction(ActionState.Idle);
                    // As in readMemory6c, a refused write returns the reader to Idle, restores
                    // continuous mode, and returns whichever code was recorded last.
                    return checkError();
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. writeMemory6c({0}, {1}, [{2}], [{3}])", bank, offset, data, "****");
            return ResultCode.OK;
        }

        /// <summary>
        /// Always reports MODULE_NOT_SUPPORTED without checking state or contacting the module.
        /// </summary>
        public override ResultCode writememory6b(int offet, string data, string password)
        {
            password = StringUtil.getNull(password);
            ATLog.e(TAG, "ERROR. writememory6b() - Failed to not supported method");
            return ResultCode.MODULE_NOT_SUPPORTED;
        }

        /// <summary>
        /// Lock takes two values built from the parameter: the lock bits alone, and the OR of the
        /// lock and unlock bits. For example, if getLock gives 0x3 and getUnlock gives 0xC, the
        /// module receives 0x3 and 0xF.
        /// </summary>
        public override ResultCode lock6c(Lock6cParam param, string password)
        {
            int pass = param.getLock();
            int access = param.getUnlock();

            // The OR combines both sets of bits into one action word. Bits set in both inputs
            // simply stay set.
            int action = pass | access;

            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. lock6c([{0}], [{1}]) - Failed to assert action", param, "****");
                return mReader.getLastError();
            }

            lock (mModule)
            {
                try
                {
                    // The reader is marked TagLock only after continuous mode is off and the
                    // password has been written, so a failed setAction leaves the reader Idle.
                    setAction(ActionState.TagLock, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. lock6c([{0}], [{1}]) - Failed to set action", param, "****");
                    return mReader.getLastError();
                }

                // The method name Lock on the module is called with the pass bits first and the
                // combined word second, in that order.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).Lock(pass, action));
                if (mReader.getLastError() != ResultCode.OK)
                {
                    ATLog.e(TAG, "ERROR. lock6c([{0}], [{1}]) - Fialed to start lock", param, "****");
                    mReader.setAction(ActionState.Idle);
                    return checkError();
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. lock6c([{0}], [{1}])", param, "****");
            return ResultCode.OK;
        }

        /// <summary>
        /// Permanently locks tag areas using one mask from the parameter. The sequence matches
        /// lock6c but marks the reader TagPermanentLock.
        /// </summary>
        public override ResultCode permaLock6c(PermaLock6cParam param, string password)
        {
            int mask = param.getPermalock();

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
                    setAction(ActionState.TagPermanentLock, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. permaLock6c([{0}], [{1}]) - Failed to set action", param, "****");
                    return mReader.getLastError();
                }

                // The same mask value is sent as both arguments of permaLock, so the module
                // receives identical bits in both positions.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).permaLock(mask, mask));
                if (mReader.getLastError() != ResultCode.OK)
                {
                    ATLog.e(TAG, "ERROR. permaLock6c([{0}], [{1}]) - Fialed to start lock", param, "****");
                    mReader.setAction(ActionState.Idle);
                    return checkError();
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. permaLock6c([{0}], [{1}])", param, "****");
            return ResultCode.OK;
        }

        /// <summary>
        /// Reports MODULE_NOT_SUPPORTED without contacting the module, whatever the parameters are.
        /// </summary>
        public override ResultCode lock6b(Lock6bParam param, string password)
        {
            password = StringUtil.getNull(password);
            ATLog.e(TAG, "ERROR. lock6b() - Failed to not supported method");
            return ResultCode.MODULE_NOT_SUPPORTED;
        }

        /// <summary>
        /// Kills a tag. The password is used twice: setAction writes it (after StringUtil.getNull)
        /// as the access password, and the unmodified string is then passed to the kill command
        /// itself.
        /// </summary>
        public override ResultCode kill6c(string password)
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
                    setAction(ActionState.TagKill, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. kill6c([{0}]) - Failed to set action", "****");
                    return mReader.getLastError();
                }

                // Unlike the other access commands, kill receives the raw password argument rather
                // than the value normalised inside setAction.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).kill(password));
                if (mReader.getLastError() != ResultCode.OK)
                {
                    ATLog.e(TAG, "ERROR. kill6c([{0}]) - Failed to start kill", "****");
                    mReader.setAction(ActionState.Idle);
                    return checkError();
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. kill6c([{0}])", "****");
            return ResultCode.OK;
        }

        /// <summary>
        /// Stops whatever the module is doing. It uses assertModule instead of assertAction, so it
        /// is allowed while the reader is busy, which is the case it exists for.
        /// </summary>
        public override ResultCode stop()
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
                // The stop command is sent under the same lock as everything else, so it waits for
                // any module call already in progress to finish.
                mReader.setLastError(((ATModuleRfidUhfATM)mModule).stopAction());
                if (mReader.getLastError() != ResultCode.OK)
                {
                    ATLog.e(TAG, "ERROR. stop() - Failed to stop action");
                    // Only the reader's own error check runs on failure. This method does not
                    // restore continuous mode and does not change the reader's action state.
                    mReader.checkError();
                    return mReader.getLastError();
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. stop()");
            return ResultCode.OK;
        }

        /// <summary>
        /// Returns the module version, querying it only the first time (or while the cached value
        /// is still empty). Cached calls skip assertAction, so they succeed even while the reader
        /// is busy.
        /// </summary>
        public override String getVersion()
        {
            if (StringUtil.isNullOrEmpty(mVersion))
            {
                // assertAction is outside the try block, so its exception reaches the caller
                // directly without going through setException.
                assertAction();

                lock (mModule)
                {
                    try
                    {
                        mVersion = ((ATModuleRfidUhfATM)mModule).getVersion();
                    }
                    catch (ATException e)
                    {
                        setException(e);
                        ATLog.e(TAG, e, "ERROR. getVersion() - Failed to get rfid uhf version [{0}]", mReader.getLastError().toString());
                        // setException has already stored the code and run the reader's error
                        // check, so the same exception object is rethrown unchanged.
                        throw e;
                    }
                    mReader.resetError();
                }
            }

            ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", mVersion);
            return mVersion;
        }

        /// <summary>
        /// Shares the mPowerRange cache with initMoudle. Whichever runs first fills it, and later
        /// calls return the same object without touching the module.
        /// </summary>
        public override PowerRange getPowerRange()
        {
            if (mPowerRange == null)
            {
                assertAction();

                lock (mModule)
                {
                    try
                    {
                        KeyValuePair<int, int> pair = ((ATModuleRfidUhfATM)mModule).getPowerGainRange();
                        // The module returns the range as a key/value pair, with the key used as
                        // the first and the value as the second argument of PowerRange.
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
        /// Reads the current power gain from the module on every call, unlike the cached range. The
        /// body shows the pattern most getters below repeat: assertAction outside the lock, one
        /// module call inside it, setException and rethrow on failure, and resetError on success.
        /// </summary>
        public override int getPower()
        {
            int power = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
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
        /// The requested power is passed to the module without being compared against mPowerRange
        /// in this method, so any range check is left to the module.
        /// </summary>
        public override void setPower(int power)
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
        /// The module reports continuous mode as a number, and any value above zero is treated as
        /// enabled.
        /// </summary>
        public override Boolean getContinuousMode()
        {
            var status = false;
            assertAction();

            lock (mModule)
            {
                try
                {
                    // Values of zero or below, including negative codes, all read as false.
                    status = ((ATModuleRfidUhfATM)mModule).getContinuousMode() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setContinuousMode() - Failed to get continuous mode [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setContinuousMode() - [{0}]", status);
            return status;
        }

        /// <summary>
        /// Writes 1 or 0. mIsContinuousMode is not updated here; setAction reads the mode fresh
        /// from the module each time it runs.
        /// </summary>
        public override void setContinuousMode(Boolean enabled)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setContinuousMode(enabled ? 1 : 0);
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
        /// Returns the access password stored on the module. Its value is never logged; the log
        /// line always shows four asterisks.
        /// </summary>
        public override String getAccessPassword()
        {
            var password = "";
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
        /// Writes the access password outside any tag command. The next tag access command
        /// overwrites it through setAction with the password given to that command.
        /// </summary>
        public override void setAccessPassword(String password)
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
        /// Reads the module's region code and converts it to a GlobalBandType through
        /// EnumExtension.valueOf.
        /// </summary>
        public override GlobalBandType getGlobalBand()
        {
            var band = GlobalBandType.Korea;
            assertAction();

            lock (mModule)
            {
                try
                {
                    int code = ((ATModuleRfidUhfATM)mModule).getRegion();
                    band = (GlobalBandType)EnumExtension.valueOf(typeof(GlobalBandType), code);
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
        /// Changes the module's region only when the caller supplies the value matching
        /// GLOBAL_BAND_PWD. The check happens after assertAction and before the lock is taken.
        /// </summary>
        public override void setGlobalBand(GlobalBandType band, string password)
        {
            assertAction();

            // A mismatched password is thrown as MODULE_INVALID_PASSWORD without being recorded in
            // the reader's last error and without running its error check.
            if (GLOBAL_BAND_PWD.Equals(password) == false)
            {
                ATLog.e(TAG, "ERROR. invalid password - {0}", "****");
                throw new ATException(ResultCode.MODULE_INVALID_PASSWORD);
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
        /// Any module value above zero means RSSI reporting is on.
        /// </summary>
        public override Boolean getReportRssi()
        {
            var value = false;
            assertAction();

            lock (mModule)
            {
                try
                {
                    value = ((ATModuleRfidUhfATM)mModule).getReportRssi() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getReportRssi() - Failed to get report rssi [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getReportRssi() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// The flag is sent as 1 for true and 0 for false.
        /// </summary>
        public override void setReportRssi(Boolean enabled)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setReportRssi(enabled ? 1 : 0);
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
        /// Reads the operation time from the module as a plain integer. No unit conversion or
        /// caching happens in this class.
        /// </summary>
        public override int getOperationTime()
        {
            int ret = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
                    ret = ((ATModuleRfidUhfATM)mModule).getOperationTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getOperationTime() - Failed to get operation time [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getOperationTime() - [{0}]", ret);
            return ret;
        }

        /// <summary>
        /// The time is passed through without a range check, unlike setInventoryTime and
        /// setIdleTime, which check the band's on/off limits.
        /// </summary>
        public override void setOperationTime(int time)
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

        public override int getInventoryTime()
        {
            int ret = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
                    ret = ((ATModuleRfidUhfATM)mModule).getInventoryTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getInventoryTime() - Failed to get inventory time [{0}]", mReader.getLastError().toString());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getInventoryTime() - [{0}]", ret);
            return ret;
        }

        /// <summary>
        /// Sets the transmit-on time, accepting only values inside the current band's on-time
        /// limits, both ends included. For example, if onTimeMin is 100 and onTimeMax is 400, then
        /// 400 is sent and 401 is rejected. This needs mTxOnOffTime, so initMoudle must have
        /// succeeded first.
        /// </summary>
        public override void setInventoryTime(int time)
        {
            assertAction();

            lock (mModule)
            {
                // The check runs inside the lock, before any module call, so a rejected value
                // never reaches the module.
                if (mTxOnOffTime.onTimeMax() < time || mTxOnOffTime.onTimeMin() > time)
                {
                    var e = new ATException(ResultCode.MODULE_INVALID_PARAMETER);
                    ATLog.e(TAG, e, "ERROR. setInventoryTime({0}) - [min:{1}, max:{2}]", time, mTxOnOffTime.onTimeMin(), mTxOnOffTime.onTimeMax());
                    // This rejection is thrown directly, without setException, so the reader's
                    // last error is not changed by an out-of-range value.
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
                // The local FCC on-time is updated only after the module has accepted the value,
                // so a module failure leaves the stored value unchanged.
                mTxOnOffTime.setOnTimeFCC(time);

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setInventoryTime({0})", time);
        }

        /// <summary>
        /// Reads the transmit-off time from the module. Nothing is cached.
        /// </summary>
        public override int getIdleTime()
        {
            int ret = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
                    ret = ((ATModuleRfidUhfATM)mModule).getIdleTime();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getIdleTime() - Failed to get idle time [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getIdleTime() - [{0}]", ret);
            return ret;
        }

        /// <summary>
        /// Mirrors setInventoryTime, but checks against the off-time limits and records the
        /// accepted value through setOffTimeFCC. Both limits are inclusive.
        /// </summary>
        public override void setIdleTime(int time)
        {
            assertAction();

            lock (mModule)
            {
                if (mTxOnOffTime.offTimeMax() < time || mTxOnOffTime.offTimeMin() > time)
                {
                    var e = new ATException(ResultCode.MODULE_INVALID_PARAMETER);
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
                // Reached only when the module call did not throw, which keeps the local off-time
                // in step with what the module accepted.
                mTxOnOffTime.setOffTimeFCC(time);

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setIdleTime({0})", time);
        }

        /// <summary>
        /// This group of tag-count, same-tag and TID-length accessors throws MODULE_NOT_SUPPORTED
        /// at once. They skip assertModule, so they report the same way whether or not a module is
        /// present.
        /// </summary>
        public override int getLimitTagCount()
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }
        
        public override void setLimitTagCount(int count)
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        public override int getSameTagReportTime()
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        public override void setSameTagReportTime(int time)
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        /// <summary>
        /// Any module value above zero reads as true.
        /// </summary>
        public override Boolean getReportMode()
        {
            var value = false;
            assertAction();

            lock (mModule)
            {
                try
                {
                    value = ((ATModuleRfidUhfATM)mModule).getReportMode() > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getReportMode() - Failed to get report mode [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getReportMode() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes 1 for true and 0 for false.
        /// </summary>
        public override void setReportMode(Boolean enabled)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setReportMode(enabled ? 1 : 0);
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

        public override int getReadTidLength()
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        public override void setReadTidLength(int length)
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        /// <summary>
        /// Converts the module's numeric algorithm code into an AlgorithmType through
        /// EnumExtension.valueOf.
        /// </summary>
        public override AlgorithmType getAlgorithmType()
        {
            var type = AlgorithmType.FixedQ;
            assertAction();

            lock (mModule)
            {
                try
                {
                    type = (AlgorithmType)EnumExtension.valueOf(typeof(AlgorithmType), ((ATModuleRfidUhfATM)mModule).getAlgorithm());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getAlgorithmType() - Failed to get algorithm type [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getAlgorithmType() - [{0}]", type);
            return type;
        }

        /// <summary>
        /// The enum's getCode value is what the module receives, so the getter and setter
        /// round-trip through the same code table.
        /// </summary>
        public override void setAlgorithmType(AlgorithmType type)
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
        /// Returns the module's start Q value unchanged.
        /// </summary>
        public override int getStartQ()
        {
            int value = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
                    value = ((ATModuleRfidUhfATM)mModule).getStartQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getStartQ() - Failed to get start Q [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getStartQ() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// The Q value is sent unchecked. This method does not enforce any ordering between start,
        /// minimum and maximum Q.
        /// </summary>
        public override void setStartQ(int value)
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
        /// Returns the module's minimum Q value unchanged.
        /// </summary>
        public override int getMinQ()
        {
            int value = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
                    value = ((ATModuleRfidUhfATM)mModule).getMinQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getMinQ() - Failed to get min Q [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getMinQ() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes only the minimum Q. The other two Q settings on the module are not touched.
        /// </summary>
        public override void setMinQ(int value)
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
        /// Returns the module's maximum Q value unchanged.
        /// </summary>
        public override int getMaxQ()
        {
            int value = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
                    value = ((ATModuleRfidUhfATM)mModule).getMaxQ();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getMaxQ() - Failed to get max Q [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getMaxQ() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes only the maximum Q and passes the value through unchecked.
        /// </summary>
        public override void setMaxQ(int value)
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
        /// Builds the frequency list in three stages inside one lock: read the channel table, read
        /// its mask, then fetch the frequency for each slot the list reports. The list is sorted at
        /// the end. Holding one lock means no other module call can interleave between these reads.
        /// </summary>
        public override FreqTableList getFreqTable()
        {
            long table = 0;
            long mask = 0;

            FreqTableList freqList = null;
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

                // FreqTableList works out from table and mask how many entries there are and which
                // module slot each one refers to. The loop below relies on getCount and getSlot
                // for that.
                freqList = new FreqTableList(table, mask);
                for (int i = 0; i < freqList.getCount(); i++)
                {
                    try
                    {
                        // Each entry index i is filled with the frequency of module slot
                        // getSlot(i). Sorting waits until every index has been filled, so indices
                        // still match their slots during the loop.
                        freqList.setFrequency(i, ((ATModuleRfidUhfATM)mModule).getFreqValue(freqList.getSlot(i)));
                    }
                    catch (ATException e)
                    {
                        // These two calls do the same work as setException, recording the code and
                        // running the reader's error check before the rethrow.
                        mReader.setLastError(e.getCode());
                        mReader.checkError();
                        ATLog.e(TAG, e, "ERROR. getFreqTable() - Failed to get frequency [{0}]", mReader.getLastError());
                        throw e;
                    }
                }

                // Sorting happens after all frequencies are present, so the order the caller
                // receives can differ from the slot order.
                freqList.sort();
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getFreqTable() - [{0}]", freqList.ToString());
            return freqList;
        }

        /// <summary>
        /// Only the table value from the list is sent to the module. The list's mask and
        /// frequencies are not written by this method.
        /// </summary>
        public override void setFreqTable(FreqTableList table)
        {
            // The table value is read before assertAction, so a null list fails here before any
            // reader state is checked or changed.
            long t = table.getTable();
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setFreqTable(t);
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
        /// Converts the module's select-flag code into a SelectFlag through EnumExtension.valueOf.
        /// </summary>
        public override SelectFlag getSelectFlag()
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
        /// Sends the flag's numeric code to the module.
        /// </summary>
        public override void setSelectFlag(SelectFlag flag)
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
        /// Converts the module's session-flag code into a SessionFlag through
        /// EnumExtension.valueOf.
        /// </summary>
        public override SessionFlag getSessionFlag()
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
        /// Sends the session flag's numeric code to the module.
        /// </summary>
        public override void setSessionFlag(SessionFlag flag)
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
        /// Converts the module's session-target code into a SessionTarget through
        /// EnumExtension.valueOf.
        /// </summary>
        public override SessionTarget getSessionTarget()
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
        /// Sends the target's numeric code to the module.
        /// </summary>
        public override void setSessionTarget(SessionTarget target)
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
        /// The per-index select-mask accessors pass index to the module without a bounds check; the
        /// module's own result decides what an invalid index does. For the enabled flag, any module
        /// value above zero reads as true.
        /// </summary>
        public override Boolean getSelectMask6cEnabled(int index)
        {
            var enabled = false;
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
        /// Writes 1 for enabled and 0 for disabled to the mask at the given index.
        /// </summary>
        public override void setSelectMask6cEnabled(int index, Boolean enabled)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cUsed(index, enabled ? 1 : 0);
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
        /// Converts the mask target code for the given index into a Mask6cTarget.
        /// </summary>
        public override Mask6cTarget getSelectMask6cTarget(int index)
        {
            var target = Mask6cTarget.SL;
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
        /// Sends the target's code for the given index.
        /// </summary>
        public override void setSelectMask6cTarget(int index, Mask6cTarget target)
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
        /// Converts the mask action code for the given index into a Mask6cAction.
        /// </summary>
        public override Mask6cAction getSelectMask6cAction(int index)
        {
            var action = Mask6cAction.AB;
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
        /// Sends the action's code for the given index.
        /// </summary>
        public override void setSelectMask6cAction(int index, Mask6cAction action)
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
        /// Reads the bank the mask at index matches against. A NONE bank is reported as EPC, so
        /// callers never receive NONE from this method.
        /// </summary>
        public override BankType getSelectMask6cBank(int index)
        {
            var bank = BankType.EPC;
            assertAction();

            lock (mModule)
            {
                try
                {
                    bank = (BankType)EnumExtension.valueOf(typeof(BankType), ((ATModuleRfidUhfATM)mModule).getMask6cBank(index));
                    if (bank == BankType.NONE) bank = BankType.EPC;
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

        public override void setSelectMask6cBank(int index, BankType bank)
        {
            assertAction();

            lock (mModule)
            {
                // NONE is replaced by EPC before sending, matching the getter. A mask therefore
                // always refers to an actual bank on the module side.
                if (bank == BankType.NONE) bank = BankType.EPC;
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
        /// Returns the bit or word offset stored by the module for the mask at index, without
        /// conversion.
        /// </summary>
        public override int getSelectMask6cOffset(int index)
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
        /// The offset is passed through unchecked for the given index.
        /// </summary>
        public override void setSelectMask6cOffset(int index, int offset)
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
        /// The module returns the pattern as a string paired with an int, and that pair is wrapped
        /// in a Mask6cPattern before being returned.
        /// </summary>
        public override Mask6cPattern getSelectMask6cPattern(int index)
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
        /// The pattern text and its length are sent as separate arguments, taken from the
        /// Mask6cPattern object.
        /// </summary>
        public override void setSelectMask6cPattern(int index, Mask6cPattern pattern)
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
        /// Reads all six attributes of one select mask under a single lock, so the values come from
        /// one consistent state of the module. Each read has its own catch block so the log names
        /// the attribute that failed. The first failure throws, and no partly filled parameter
        /// object is returned.
        /// </summary>
        public override SelectMask6cParam getSelectMask6c(int index)
        {
            var enabled = false;
            var target = Mask6cTarget.SL;
            var action = Mask6cAction.AB;
            var bank = BankType.EPC;
            int offset = 0x10;
            var pattern = new KeyValuePair<String, int>();
            SelectMask6cParam param = null;

            var modulePtr = (ATModuleRfidUhfATM)mModule;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // Any module value above zero means the mask is in use.
                    enabled = ((ATModuleRfidUhfATM)mModule).getMask6cUsed(index) > 0;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c used [{1}]", index, mReader.getLastError());
                    throw e;
                }

                try
                {
                    target = (Mask6cTarget)EnumExtension.valueOf(typeof(Mask6cTarget), modulePtr.getMask6cTarget(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c target [{1}]", index, mReader.getLastError());
                    throw e;
                }

                try
                {
                    action = (Mask6cAction)EnumExtension.valueOf(typeof(Mask6cAction), modulePtr.getMask6cAction(index));
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c action [{1}]", index, mReader.getLastError());
                    throw e;
                }
                try
                {
                    bank = (BankType)EnumExtension.valueOf(typeof(BankType), modulePtr.getMask6cBank(index));
                    // Applies the same NONE-to-EPC rule as getSelectMask6cBank, so the combined
                    // and single getters agree.
                    if (bank == BankType.NONE) bank = BankType.EPC;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c bank [{1}]", index, mReader.getLastError());
                    throw e;
                }

                try
                {
                    offset = modulePtr.getMask6cOffset(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c offset [{1}]", index, mReader.getLastError());
                    throw e;
                }

                try
                {
                    pattern = modulePtr.getMask6cPattern(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c pattern [{1}]", index, mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }
            // The parameter object is built after the lock is released, from local copies only, so
            // building it never touches the module.
            param = new SelectMask6cParam(enabled, target, action, bank, offset, pattern);

            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6c({0}) - [{1}]", index, param);
            return param;
        }

        /// <summary>
        /// Writes the six attributes of one mask in order: in-use flag, target, action, bank,
        /// offset, pattern. If one write fails, the writes before it have already reached the
        /// module and are not undone.
        /// </summary>
        public override void setSelectMask6c(int index, SelectMask6cParam param)
        {
            assertAction();

            lock (mModule)
            {
                ATModuleRfidUhfATM modulePtr = (ATModuleRfidUhfATM)mModule;
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setMask6cUsed(index, param.isUsed() ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c used [{2}]", index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    modulePtr.setMask6cTarget(index, param.getTarget().getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c target [{2}]", index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    modulePtr.setMask6cAction(index, param.getAction().getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c action [{2}]", index, param, mReader.getLastError());
                    throw e;
                }
                try
                {
                    var bank = param.getBank();
                    // NONE is written as EPC, as in setSelectMask6cBank.
                    if (bank == BankType.NONE) bank = BankType.EPC;
                    modulePtr.setMask6cBank(index, bank.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c bank [{2}]", index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    modulePtr.setMask6cOffset(index, param.getOffset());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c offset [{2}]", index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    // Pattern text and length come from the parameter object as two separate
                    // values.
                    modulePtr.setMask6cPattern(index, param.getPattern(), param.getLength());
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
        /// Returns a fixed 8 without asserting state or querying the module.
        /// </summary>
        public override int getEpcMaskCount()
        {
            return 8;
        }

        /// <summary>
        /// The EPC mask operations from here on all throw MODULE_NOT_SUPPORTED without any state
        /// check.
        /// </summary>
        public override Boolean getEpcMaskMatchMode()
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        public override void setEpcMaskMatchMode(Boolean enabled)
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        public override void clearEpcMask()
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        public override void addEpcMask(EpcMaskParam param)
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }

        public override EpcMaskParam getEpcMask(int index)
        {
            throw new ATException(ResultCode.MODULE_NOT_SUPPORTED);
        }
        
        /// <summary>
        /// Returns the module's current link profile number as it reports it.
        /// </summary>
        public override int getCurrentLinkProfile()
        {
            int profile = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
                    profile = ((ATModuleRfidUhfATM)mModule).getCurrentLinkProfile();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getCurrentLinkProfile() - Failed to get current Link Profile [{0}]", mReader.getLastError());
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getCurrentLinkProfile() - [{0}]", profile);
            return profile;
        }

        /// <summary>
        /// The profile index is sent unchanged; the module decides whether it is valid.
        /// </summary>
        public override void setCurrentLinkProfile(int index)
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
        /// Returns the module's default link profile number unchanged.
        /// </summary>
        public override int getDefaultLinkProfile()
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
        /// Writes the default profile index unchanged to the module.
        /// </summary>
        public override void setDefaultLinkProfile(int index)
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
        /// Turns the module's inventory tag-type code into a smaller index: code 2 becomes 1, code
        /// 4 becomes 2, and every other code becomes 0. For example, a module code of 4 returns 2,
        /// and a code of 3 returns 0.
        /// </summary>
        public override int getDefaultInvTagtype()
        {
            int type = 0;
            assertAction();

            lock (mModule)
            {
                try
                {
                    int code = ((ATModuleRfidUhfATM)mModule).getDefaultInvTagtype();
                    if(code == 2) {
                        type = 1;
                    }
                    else if(code == 4) {
                        type = 2;
                    }
                    else {
                        type = 0;
                    }
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getDefaultInvTagtype({0}) - Failed to get Inventory tag type", type);
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getDefaultInvTagtype({0})", type);
            return type;
        }

        /// <summary>
        /// The index is sent to the module unchanged; the 2-to-1 and 4-to-2 mapping used by
        /// getDefaultInvTagtype is not reversed here.
        /// </summary>
        public override void setInventoryTagtype(int index)
        {
            assertAction();

            lock (mModule)
            {
                try
                {
                    ((ATModuleRfidUhfATM)mModule).setInventoryTagtype(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setInventoryTagtype({0}) - Failed to set Inventory tag type", index);
                    throw e;
                }
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setInventoryTagtype({0})", index);
        }

        /// <summary>
        /// Returns the module's continuous-wave delay value unchanged.
        /// </summary>
        public override int getCwDelay()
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
        /// Sends the delay unchecked. On failure, the log line shows the requested time but not the
        /// error code.
        /// </summary>
        public override void setCwDelay(int time)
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
        #endregion ATRfidUhf

        #region IModuleRfidUhfEventListener

        /// <summary>
        /// Called by the module for each tag it reports. The listener collection receives this
        /// object as the sender together with the tag text and the module's own parameters object.
        /// </summary>
        public void onReadTag(String tag, Object parameters)
        {
            mListeners.generateRfidUhfReadTag(this, tag, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onReadTag([{0}])", tag);
        }

        public void onAccessResult(ResultCode code, ActionType action, String epc, String data, Object parameters)
        {
            // ActionUtil.getAction turns the module's ActionType into the action value the
            // listener events carry. The result code, EPC and data are passed on unchanged.
            mListeners.generateRfidUhfAccessResult(this, code, ActionUtil.getAction(action), epc, data, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onAccessResult({0}, {1}, [{2}], [{3}])", code, action, epc, data);
        }

        public void onPowerGainChanged(int power, Object parameters)
        {
            // Passes power-gain changes reported by the module on to the listeners.
            mListeners.generateRfidUhfPowerGainChangedEventArgs(this, power, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onPowerGainChanged({0})", power);
        }

        #endregion IModuleRfidUhfEventListener

        #region Private Method

        /// <summary>
        /// Refuses work when there is no module (READER_NOT_SUPPORTED) or when its type is None
        /// (MODULE_NOT_SUPPORTED). In both cases the code is stored in the reader before the throw,
        /// so callers can report it through getLastError.
        /// </summary>
        protected void assertModule()
        {
            if (mModule == null)
            {
                mReader.setLastError(ResultCode.READER_NOT_SUPPORTED);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to invalid module object");
                throw new ATException(ResultCode.READER_NOT_SUPPORTED);
            }

            // This check runs only after the null check, so getType is never called on a missing
            // module.
            if (mModule.getType() == ModuleRfidUhfType.None)
            {
                mReader.setLastError(ResultCode.MODULE_NOT_SUPPORTED);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to not supported");
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// Adds the idle requirement to assertModule. Any action state other than Idle, such as a
        /// running inventory, is refused with MODULE_IN_OPERATIONS.
        /// </summary>
        protected void assertAction()
        {
            assertModule();

            if (mReader.getAction() != ActionState.Idle)
            {
                mReader.setLastError(ResultCode.MODULE_IN_OPERATIONS);
                ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation");
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// Prepares the module for a tag access command and must be called while holding the module
        /// lock, as every caller here does. Order matters: the current continuous mode is saved
        /// first, then forced off, then the password is written. The reader's action changes only
        /// after all three steps succeed, so any failure leaves the reader Idle.
        /// </summary>
        protected void setAction(ActionState action, String password)
        {
            var modulePtr = (ATModuleRfidUhfATM)mModule;
            password = StringUtil.getNull(password);

            try
            {
                // Saving happens before the mode is forced off. Otherwise checkError would later
                // restore the forced value instead of the caller's setting.
                mIsContinuousMode = (modulePtr.getContinuousMode() > 0);
            }
            catch (ATException e)
            {
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to get continuous mode", action.toString(), "****");
                throw new ATException(mReader.getLastError());
            }

            try
            {
                // Continuous mode is switched off for every access command, whatever the saved
                // state was.
                modulePtr.setContinuousMode(0);
            }
            catch (ATException e)
            {
                mReader.setLastError(e.getCode());
                // A failure at this step runs only the reader's error check. The module may still
                // hold the old mode, so nothing is restored.
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to disable continuous mode", action.toString(), "****");
                throw new ATException(mReader.getLastError());
            }

            try
            {
                modulePtr.setAccessPassword(password);
            }
            catch (ATException e)
            {
                mReader.setLastError(e.getCode());
                // Unlike the two steps above, a password failure runs this class's checkError, so
                // continuous mode is put back to the saved value before the exception is thrown.
                checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to set access password", action.toString(), "****");
                throw new ATException(mReader.getLastError());
            }

            // Reached only when all three module steps succeed, which is what lets the failure
            // paths return without resetting the action.
            mReader.setAction(action);
        }

        /// <summary>
        /// Restores the continuous mode saved by the last setAction, then runs the reader's error
        /// check and returns the last error. If the restore itself fails, its code overwrites the
        /// error being reported. For example, a refused read with code A followed by a failed
        /// restore with code B returns B.
        /// </summary>
        protected ResultCode checkError()
        {
            try
            {
                ((ATModuleRfidUhfATM)mModule).setContinuousMode(mIsContinuousMode ? 1 : 0);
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
        /// Records the exception's code as the reader's last error and runs the reader's error
        /// check. It does not rethrow; every caller in this class rethrows the same exception
        /// itself.
        /// </summary>
        protected void setException(ATException e)
        {
            mReader.setLastError(e.getCode());
            mReader.checkError();
        }

        #endregion Private Method
    }
}
