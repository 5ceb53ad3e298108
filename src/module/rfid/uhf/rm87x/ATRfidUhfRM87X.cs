/*
 * Adapts the generic UHF reader API to a module driven through ATModuleRfidUhfRM87X. Each public
 * operation checks the reader state, takes the lock on mModule, calls one or a few module methods,
 * and then either resets the reader's last error or records a new one. Tag access commands (read,
 * write, lock, permanent lock, kill) follow a fixed order: assertAction, then setAction inside the
 * lock, which saves and disables continuous mode and records the action, then the module command.
 * On failure the action goes back to Stop and checkError writes the saved mode back. Setting
 * getters and setters return a value or throw ATException after setException copies its code into
 * the reader. Power range and version are cached per instance, the band is a static field shared
 * by every instance and read by getFreqTable, and module callbacks are passed on to mListeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.draderio.lib.module.rfid.uhf.module.rm87x;
using com.draderio.lib.module.rfid.uhf.module;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.module.rfid.uhf.types;
using com.draderio.lib.device;
using com.draderio.lib.types;
using com.draderio.lib.diagnostics;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.rfid.uhf.rm87x
{
    /// <summary>
    /// Derives from ATRfidUhf, whose members mModule, mReader, mListeners, mTxOnOffTime, TAG and
    /// LEVEL are used throughout. It also implements the module's event listener interface, so the
    /// module built in the constructor can report tags, access results and power changes back to
    /// this object.
    /// </summary>
    public class ATRfidUhfRM87X : ATRfidUhf , ATModuleRfidUhf.IModuleRfidUhfEventListener
    {
        #region Member Variables


        /// <summary>
        /// Cached power range. It stays null until the first successful read and is never refreshed
        /// afterwards.
        /// </summary>
        private PowerRange mPowerRange;
        /// <summary>
        /// Cached version text. The constructor sets it to an empty string and getVersion fills it.
        /// No method shown here clears it again, so once a non-empty value is stored it is returned
        /// for the life of the instance.
        /// </summary>
        private String mVersion;
        /// <summary>
        /// Holds the continuous mode captured by setAction so that checkError can write it back. It
        /// defaults to true until the first access command.
        /// </summary>
        private bool mIsContinuousMode;

        /// <summary>
        /// Static field, so every instance shares one band value. Each new instance resets it to
        /// Korea in its constructor.
        /// </summary>
        static private GlobalBandType globalBand;
        #endregion

        #region Constructors

        /**
         * Constructor of RM87X
         * 
         * @param type {@link ModuleRfidUhfType} object
         * @param reader {@link IReader} object
         */
        public ATRfidUhfRM87X(ModuleRfidUhfType type, IReader reader)
            : base(reader)
        {
            // Used as the log tag for every ATLog call in this class. It is taken from the runtime
            // name of this type.
            TAG = typeof(ATRfidUhfRM87X).Name;

            // The module receives this instance as its event listener, so tag and result callbacks
            // arrive through the methods at the end of this class.
            mModule = new ATModuleRfidUhfRM87X(type, reader.getProtocol(), this);
            // A null range and an empty version mark both caches as unfilled. initMoudle,
            // getPowerRange and getVersion test exactly these values before they query the module.
            mPowerRange = null;
            mVersion = "";
            mIsContinuousMode = true;

            // Resets the shared band for all instances, including ones created earlier.
            globalBand = GlobalBandType.Korea;
            // setInventoryTime and setIdleTime check their arguments against this object and
            // update its on and off times after a successful module write. The constructor
            // therefore always leaves mTxOnOffTime non-null.
            mTxOnOffTime = new TxOnOffTime(globalBand);
        }

        #endregion

        #region Public Method of {@link ATRfidUhfRM87X}
        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#initReader()
         */
        public override bool initMoudle()
        {
            try {
                // Both reads are skipped once their results are present, so calling this again
                // sends no commands for data already held. Any ATException from either read turns
                // into a false return.
                if (mPowerRange == null)
                {
                    // No lock on mModule is taken here, unlike in getPowerRange, so this read is
                    // not serialised with other calls that lock the module.
                    KeyValuePair<int, int> range = ((ATModuleRfidUhfRM87X)mModule).getPowerGainRange();
                    mPowerRange = new PowerRange(range.Key, range.Value);
                }

                // When no on/off timing is cached yet, reading the region is issued here as well.
                // Only a failure of that call matters at this point, since the returned band is
                // not stored.
                if (mTxOnOffTime == null)
                {
                    ((ATModuleRfidUhfRM87X)mModule).getRegion();
                }

            } catch (ATException e) {
                ATLog.e(TAG, e, "ERROR. initReader() - Failed to get power range");
                // The exception is not rethrown and setException is not called. The reader's last
                // error is therefore not updated by this failure; the caller only sees false.
                return false;
            }

            // Reached when both caches were already filled or when every read that was needed
            // returned without throwing.
            return true;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#inventory6c()
         */
        public override ResultCode inventory6c()
        {
            try
            {
                // assertAction fails when there is no module, when the module type is None, or
                // when an action other than Stop is recorded. It has already stored the matching
                // code on the reader, so the catch only returns it.
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, "ERROR. inventory6c() - Failed to assert action");
                return mReader.getLastError();
            }

            // Unlike the access commands, inventory does not go through setAction. Continuous mode
            // is left as configured and nothing is restored on failure; only the reader error is
            // refreshed.
            lock(mModule) {
                // The action is recorded before the command is sent. A caller that reaches
                // assertAction in the meantime therefore already sees the reader as busy.
                mReader.setAction(ActionState.Inventory6c);
                // The last error is stored before the check, so callers can read the failure code
                // from the reader afterwards.
                mReader.setLastError(((ATModuleRfidUhfRM87X)mModule).inventory());

                if (mReader.getLastError() != ResultCode.NoError) {
                    ATLog.e(TAG, "ERROR. inventory6c() - Failed to start inventory");
                    // The reader's own checkError is called here, not this class's checkError.
                    // setAction never ran on this path, so there is no saved continuous mode to
                    // write back.
                    mReader.checkError();
                    // Clearing the action lets the next assertAction succeed after a failed start.
                    mReader.setAction(ActionState.Stop);
                    return mReader.getLastError();
                }

                // Once the command has started, the action remains INVENTORY. Later calls that go
                // through assertAction fail with IN_OPERATION until the action returns to NONE.
                mReader.resetError();
            }

            // Reached only when the inventory command started. The log line is written after the
            // lock has been released.
            ATLog.i(TAG, LEVEL, "INFO. inventory6c()");
                return ResultCode.NoError;
            }

            /* (non-Javadoc)
             * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#inventory6b()
             */
            public override ResultCode inventory6b() {
                // The 6B inventory is rejected before any module or action check, and the reader's
                // last error is left as it was.
                ATLog.e(TAG, "ERROR. inventory6b() - Failed to not supported method");
                return ResultCode.NotSupported;
            }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#readMemory6c(com.draderio.lib.module.rfid.uhf.types.BankType, int, int, java.lang.String)
         */
            public override ResultCode readMemory6c(BankType bank, int offset, int length, String password)
            {
                try {
                    // The reader must be idle. If any action is recorded, the stored error code is
                    // returned and nothing reaches the module.
                    assertAction();
                } catch (ATException e) {
                    // Every log line in the access methods passes the password through maskSecret,
                    // so only an empty or null password is printed as it is.
                    ATLog.e(TAG, e, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to assert action", bank, offset, length, maskSecret(password));
                    return mReader.getLastError();
                }

                lock (mModule) {

                    try {
                        // This must run inside the lock, after assertAction. A failure here leaves
                        // the action at NONE and returns the error that setAction recorded.
                        setAction(ActionState.ReadMemory6c, password);
                    } catch (ATException e) {
                        ATLog.e(TAG, e, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to set action", bank, offset, length, maskSecret(password));
                        return mReader.getLastError();
                    }

                    // bank.getCode() turns the enum into the module's numeric bank code, while
                    // offset, length and the caller's own password string pass through unchanged.
                    // The module returns a ResultCode, which becomes the reader's last error.
                    mReader.setLastError(((ATModuleRfidUhfRM87X)mModule).readMemory(bank.getCode(), offset, length, password));

                    if (mReader.getLastError() != ResultCode.NoError)
                    {
                        ATLog.e(TAG, "ERROR. readMemory6c({0}, {1}, {2}, [{3}]) - Failed to start read memory", bank, offset, length, maskSecret(password));
                        // The action is cleared before checkError, so the reader is idle again
                        // even if restoring continuous mode fails.
                        mReader.setAction(ActionState.Stop);
                        // The result can differ from the read error if the write-back of
                        // continuous mode fails.
                        return checkError();
                    }

                    // On success the action stays ReadMemory6c and continuous mode stays off,
                    // because the saved mode is written back only on the failure path.
                    mReader.resetError();
                }

                ATLog.i(TAG, LEVEL, "INFO. readMemory6c({0}, {1}, {2}, [{3}])", bank, offset, length, maskSecret(password));
                return ResultCode.NoError;
            }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#readMemory6b(int, int, java.lang.String)
         */
            public override ResultCode readMemory6b(int offset, int length, String password) {
                // The password is normalised but not otherwise used; the call always returns
                // NOT_SUPPORTED.
                password = StringUtil.getNull(password);
                ATLog.e(TAG, "ERROR. readMemory6b() - Failed to not supported method");
                return ResultCode.NotSupported;
            }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#writeMemory6c(com.draderio.lib.module.rfid.uhf.types.BankType, int, java.lang.String, java.lang.String)
         */
            public override ResultCode writeMemory6c(BankType bank, int offset, String data, String password)
            {
                try {
                    // Same guard as readMemory6c: with no module, a None module or a busy reader,
                    // the stored error is returned and nothing is sent.
                    assertAction();
                } catch (ATException e) {
                    // The data is logged in full, and only the password is masked.
                    ATLog.e(TAG, e, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to assert action", bank, offset, data, maskSecret(password));
                    return mReader.getLastError();
                }

                lock (mModule) {

                    try {
                        // Saves and clears continuous mode and records WriteMemory6c. If it
                        // throws, the module write below is never attempted and the action stays
                        // Stop.
                        setAction(ActionState.WriteMemory6c, password);
                    } catch (ATException e) {
                        ATLog.e(TAG, e, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to set action", bank, offset, data, maskSecret(password));
                        return mReader.getLastError();
                    }

                    // The data string and password go to the module as given, and the bank is
                    // converted to its code.
                    mReader.setLastError(((ATModuleRfidUhfRM87X)mModule).writeMemory(bank.getCode(), offset, data, password));

                    if (mReader.getLastError() != ResultCode.NoError)
                    {
                        ATLog.e(TAG, "ERROR. writeMemory6c({0}, {1}, [{2}], [{3}]) - Failed to start write memory", bank, offset, data, maskSecret(password));
                        mReader.setAction(ActionState.Stop);
                        return checkError();
                    }

                    // After success WriteMemory6c stays recorded. Every method guarded by
                    // assertAction is then refused with InOperation until the action is set back
                    // to Stop.
                    mReader.resetError();
                }


                ATLog.i(TAG, LEVEL, "INFO. writeMemory6c({0}, {1}, [{2}], [{3}])", bank, offset, data, maskSecret(password));
                return ResultCode.NoError;
            }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#writeMemory6b(int, java.lang.String, java.lang.String)
         */
        public override ResultCode writememory6b(int offet, String data, String password) {
            // Returns NotSupported without any module or action check. The normalised password is
            // discarded.
            password = StringUtil.getNull(password);            
            ATLog.e(TAG, "ERROR. writememory6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#lock6c(com.draderio.lib.module.rfid.uhf.parameters.Lock6cParam, java.lang.String)
         */
        public override ResultCode lock6c(Lock6cParam param, string password)
        {
            // Both bit sets are read before the state check. A null param therefore throws
            // NullReferenceException before assertAction runs, and the reader error is not set.
            int lockValue = param.getLock();
            int unlock = param.getUnlock();

            // The second argument to Lock is the union of the lock and unlock bits, and the first
            // is the lock bits alone. For example, lock = 0x0C and unlock = 0x03 give 0x0F and
            // 0x0C.
            int mask = lockValue | unlock;

            try
            {
                // Runs after the mask is computed, so a busy reader still reports InOperation only
                // after the parameter has been read.
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. lock6c([{0}], [{1}]) - Failed to assert action", param, maskSecret(password));
                return mReader.getLastError();
            }

            lock (mModule)
            {

                try
                {
                    // Records ActionState.Lock only after continuous mode has been read and
                    // switched off. If either module call fails, Stop stays recorded and the code
                    // stored by setAction is returned.
                    setAction(ActionState.Lock, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. lock6c([{0}], [{1}]) - Failed to set action", param, maskSecret(password));
                    return mReader.getLastError();
                }


                // setAction has already switched continuous mode off. On failure the action is
                // cleared first and then checkError restores the mode.
                mReader.setLastError(((ATModuleRfidUhfRM87X)mModule).Lock(lockValue, mask, password));

                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. lock6c([{0}], [{1}]) - Fialed to start lock", param, maskSecret(password));
                    // Clearing the action before checkError means that a failed write-back of
                    // continuous mode still leaves the reader idle.
                    mReader.setAction(ActionState.Stop);
                    return checkError();
                }

                // After success Lock stays recorded and continuous mode stays off, just as for the
                // read and write commands.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. lock6c([{0}], [{1}])", param, maskSecret(password));
            return ResultCode.NoError;
        }


        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#permaLock6c(com.draderio.lib.module.rfid.uhf.parameters.PermaLock6cParam, java.lang.String)
         */
        public override ResultCode permaLock6c(PermaLock6cParam param, string password)
        {
            // The parameter's value is read once and passed twice to the module below.
            int permalock = param.getPermalock();

            try
            {
                assertAction();
            }
            catch (ATException e)
            {
                ATLog.e(TAG, e, "ERROR. permaLock6c([{0}], [{1}]) - Failed to assert action", param, maskSecret(password));
                return mReader.getLastError();
            }

            lock (mModule)
            {

                try
                {
                    // Records ActionState.PermaLock only after continuous mode has been switched
                    // off. A failure leaves Stop in place and returns the code that setAction
                    // stored.
                    setAction(ActionState.PermaLock, password);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, e, "ERROR. permaLock6c([{0}], [{1}]) - Failed to set action", param, maskSecret(password));
                    return mReader.getLastError();
                }


                // The same permalock bits are passed as both the action and the mask.
                mReader.setLastError(((ATModuleRfidUhfRM87X)mModule).permaLock(permalock, permalock, password));

                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. permaLock6c([{0}], [{1}]) - Fialed to start lock", param, maskSecret(password));
                    mReader.setAction(ActionState.Stop);
                    // Returns the module's failure code, unless writing continuous mode back also
                    // fails, in which case that later code is returned.
                    return checkError();
                }

                // After success the PermaLock action and the disabled continuous mode both remain
                // in effect.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. permaLock6c([{0}], [{1}])", param, maskSecret(password));
            return ResultCode.NoError;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#lock6b(com.draderio.lib.module.rfid.uhf.parameters.Lock6bParam, java.lang.String)
         */
        public override ResultCode lock6b(Lock6bParam param, String password) {
            // The 6B lock is rejected with NotSupported before any check, and param is never read.
            password = StringUtil.getNull(password);
            ATLog.e(TAG, "ERROR. lock6b() - Failed to not supported method");
            return ResultCode.NotSupported;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#kill6c(java.lang.String)
         */
        public override ResultCode kill6c(String password)
        {
            try {
                // kill6c has no parameters apart from the password, so the state check is the only
                // check made before the module is involved.
                assertAction();
            } catch (ATException e) {
                ATLog.e(TAG, e, "ERROR. kill6c([{0}]) - Failed to assert action", maskSecret(password));
                return mReader.getLastError();
            }

            lock (mModule) {

                try {
                    // setAction uses the password only to normalise it for its own log lines. It
                    // sends nothing to the module with it.
                    setAction(ActionState.Kill, password);
                } catch (ATException e) {
                    ATLog.e(TAG, e, "ERROR. kill6c([{0}]) - Failed to set action", maskSecret(password));
                    return mReader.getLastError();
                }

                // The caller's original password string goes to the module's kill command, not the
                // copy that setAction normalised.
                mReader.setLastError(((ATModuleRfidUhfRM87X) mModule).kill(password));

                if (mReader.getLastError() != ResultCode.NoError) {
                    ATLog.e(TAG, "ERROR. kill6c([{0}]) - Failed to start kill", maskSecret(password));
                    mReader.setAction(ActionState.Stop);
                    return checkError();
                }

                // Success leaves Kill recorded and continuous mode disabled.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. kill6c([{0}])", maskSecret(password));
            return ResultCode.NoError;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#stop()
         */
        public override ResultCode stop()
        {
            try
            {
                // stop checks only the module, not the action, so it is accepted while an
                // operation is running, which is the case it exists for.
                assertModule();
            }
            catch (ATException e)
            {
                // assertModule has stored InvalidModule or NotSupported before throwing, and that
                // stored code is what is returned here.
                ATLog.e(TAG, "ERROR. stop() - Failed to assert module");
                return mReader.getLastError();
            }

            lock (mModule)
            {
                // The action state is not changed here on either outcome.
                mReader.setLastError(((ATModuleRfidUhfRM87X)mModule).stopAction());

                // On either outcome, continuous mode saved by setAction is not written back here;
                // this class's checkError is not called from stop.
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. stop() - Failed to stop action");
                    mReader.checkError();
                    return mReader.getLastError();
                }

                // The reader's last error is cleared only after the module reports that the stop
                // succeeded.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. stop()");
            return ResultCode.NoError;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getVersion()
         */
        public override String getVersion() {
            // The version is fetched once and cached. An empty string counts as not yet read, so a
            // failed or empty reply is requested again on the next call.
            if (StringUtil.isNullOrEmpty(mVersion))
            {
                // assertAction throws instead of returning a code, so this getter fails with
                // IN_OPERATION during an operation.
                assertAction();

                lock (mModule) {

                    try
                    {
                        mVersion = ((ATModuleRfidUhfRM87X)mModule).getVersion();
                    }
                    catch (ATException e)
                    {
                        // setException copies the code into the reader before the rethrow, so
                        // callers that catch the exception can also read the code from the reader.
                        setException(e);
                        ATLog.e(TAG, e, "ERROR. getVersion() - Failed to get rfid uhf version [{0}]", mReader.getLastError().toString());
                        // The same exception object is rethrown with its code. mVersion keeps its
                        // previous value because the assignment did not complete.
                        throw e;
                    }

                    mReader.resetError();
                }
            }

            // A cached version skips both the action check and the lock and is only logged and
            // returned.
            ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", mVersion);
            return mVersion;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getPowerRange()
         */
        public override PowerRange getPowerRange() {
            // Same caching as initMoudle. Once set, the range is returned without checking the
            // action state.
            if (mPowerRange == null)
            {
                assertAction();

                lock (mModule) {

                    try
                    {
                        KeyValuePair<int, int> range = ((ATModuleRfidUhfRM87X)mModule).getPowerGainRange();
                        // The cache is set only when the module call returns. A thrown read leaves
                        // mPowerRange null, so the next call asks the module again.
                        mPowerRange = new PowerRange(range.Key, range.Value);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getPower()
         */
        public override int getPower() {
            // The zero start value is never returned. The method either assigns the module's gain
            // or throws.
            int power = 0;

            // Unlike the power range, the current gain is never cached and is read from the module
            // on every call.
            assertAction();

            lock (mModule) {

                try
                {
                    power = ((ATModuleRfidUhfRM87X)mModule).getPowerGain();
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setPower(int)
         */
        public override void setPower(int power)
        {
            // The value is not checked against getPowerRange here. It goes to the module as given,
            // and a rejection comes back as an ATException.
            assertAction();

            lock (mModule) {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setPowerGain(power);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setPower({0}) - Failed to set power [{1}]", power, mReader.getLastError().toString());
                    throw e;
                }

                // resetError runs only after the module has accepted the new gain.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setPower({0})", power);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getContinuousMode()
         */
        public override bool getContinuousMode() {
            // false is only the starting value. A module value of 0 or below gives false, and a
            // thrown read never returns it.
            bool enabled = false;

            // This reads the same setting that setAction saves before an access command, but it is
            // refused while any action is recorded.
            assertAction();

            lock (mModule) {

                try
                {
                    // Any module value greater than 0 counts as enabled.
                    enabled = ((ATModuleRfidUhfRM87X)mModule).getContinuousMode() > 0 ? true : false;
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setContinuousMode(boolean)
         */
        public override void setContinuousMode(bool enabled)
        {
            // This writes the setting that setAction forces to 0 and checkError writes back, so a
            // value set here is what the next access command saves and later restores.
            assertAction();

            lock (mModule) {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setContinuousMode(enabled ? 1 : 0);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getAccessPassword()
         */
        public override String getAccessPassword() {
            // Starts empty and is replaced by the module's value on success. A failed read throws,
            // so the empty string is never returned.
            string password = "";

            assertAction();

            lock (mModule) {

                try
                {
                    password = ((ATModuleRfidUhfRM87X)mModule).getAccessPassword();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getAccessPassword() - Failed to get access password [{0}]", mReader.getLastError().toString());
                    throw e;
                }

                mReader.resetError();
            }

            // The log receives the masked form, while the caller receives the real password.
            ATLog.i(TAG, LEVEL, "INFO. getAccessPassword() - [{0}]", maskSecret(password));
            return password;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setAccessPassword(java.lang.String)
         */
        public override void setAccessPassword(String password)
        {
            // The password is passed to the module unchanged and appears only masked in the logs.
            assertAction();

            lock (mModule) {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setAccessPassword(password);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setAccessPassword([{0}]) - Failed to set access password [{1}]", maskSecret(password), mReader.getLastError().toString());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setAccessPassword([{0}])", maskSecret(password));
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getGlobalBand()
         */
        public override GlobalBandType getGlobalBand()
        {
            // Every successful call overwrites the static globalBand. That changes the table that
            // getFreqTable builds for every instance.
            assertAction();

            lock (mModule) {

                try
                {
                    // If the read throws, globalBand keeps its previous value.
                    globalBand = ((ATModuleRfidUhfRM87X)mModule).getRegion();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getGlobalBand() - Failed to get global band [{0}]", mReader.getLastError().toString());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getGlobalBand() - [{0}]", globalBand);
            return globalBand;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setGlobalBand(com.draderio.lib.module.rfid.uhf.types.GlobalBandType)
         */
        public override void setGlobalBand(GlobalBandType band, string password)
        {
            // assertAction runs before the password check. A busy reader therefore reports
            // InOperation even when the password is also wrong.
            assertAction();

            // The band can only be changed with GLOBAL_BAND_PWD, using an exact, case-sensitive
            // string comparison. A mismatch throws INVALID_PARAMETER before the module is touched
            // and without setting the reader error.
            if (!GLOBAL_BAND_PWD.Equals(password)) {
                ATLog.e(TAG, "ERROR. invalid password - {0}", maskSecret(password));
                throw new ATException(ResultCode.InvalidParameter);
            }

            lock (mModule) {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setRegion(band.getCode());
                    // The shared field is assigned only after setRegion has returned, so a failed
                    // write leaves globalBand unchanged for all instances.
                    globalBand = band;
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getReportRssi()
         */
        public override bool getReportRssi() {
            // Reads the RSSI reporting flag; any module value above 0 is reported as true.
            bool enabled = false;

            assertAction();

            lock (mModule) {

                try
                {
                    enabled = ((ATModuleRfidUhfRM87X)mModule).getReportRssi() > 0 ? true : false;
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setReportRssi(boolean)
         */
        public override void setReportRssi(bool enabled)
        {
            // true is sent as 1 and false as 0, the same encoding the getter reads back with its
            // greater-than-zero test.
            assertAction();

            lock (mModule) {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setReportRssi(enabled ? 1 : 0);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getOperationTime()
         */
        public override int getOperationTime() {
            // Returns the module's operation time as a plain int, with no cached copy kept in this
            // class.
            int time = 0;

            assertAction();

            lock (mModule) {

                try
                {
                    time = ((ATModuleRfidUhfRM87X)mModule).getOperationTime();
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setOperationTime(int)
         */
        public override void setOperationTime(int time)
        {
            // No range check is applied to the operation time, unlike inventory time and idle
            // time, which are checked against mTxOnOffTime.
            assertAction();

            lock (mModule) {
               
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setOperationTime(time);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getInventoryTime()
         */
        public override int getInventoryTime() {
            // The inventory time is read from the module, not from the on-time kept in
            // mTxOnOffTime.
            int time = 0;

            assertAction();

            lock (mModule) {

                try
                {
                    time = ((ATModuleRfidUhfRM87X)mModule).getInventoryTime();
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setInventoryTime(int)
         */
        public override void setInventoryTime(int time)
        {
            assertAction();

            lock (mModule) {

                // The accepted range is [onTimeMin() - 20, onTimeMax()], inclusive at both ends.
                // For example, with a minimum of 100 and a maximum of 400, any value from 80 to
                // 400 passes. The check runs inside the lock and before any module call, so a
                // rejected value never reaches the module.
                if (mTxOnOffTime.onTimeMax() < time || mTxOnOffTime.onTimeMin() - 20 > time)
                {
                    // The reader's last error is not set for this rejection, unlike a module
                    // failure, which goes through setException. The log shows the effective lower
                    // bound of onTimeMin() - 20.
                    ATException e = new ATException(ResultCode.InvalidParameter);
                    ATLog.e(TAG, e, "ERROR. setInventoryTime({0}) - [min:{1}, max:{2}]", time, mTxOnOffTime.onTimeMin() - 20, mTxOnOffTime.onTimeMax());
                    throw e;
                }

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setInventoryTime(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setInventoryTime({0}) - Failed to set inventory time [{1}]", time, mReader.getLastError().toString());
                    throw e;
                }

                // The cached on-time is updated only after the module has accepted the value, so
                // the cache never holds a value the module refused.
                mTxOnOffTime.setOnTimeFCC(time);
                // The reader error is cleared only after both the module write and the cache
                // update.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setInventoryTime({0})", time);

        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getIdleTime()
         */
        public override int getIdleTime() {
            // The idle time is read from the module, not from the off-time kept in mTxOnOffTime.
            int time = 0;

            assertAction();

            lock (mModule) {

                try
                {
                    time = ((ATModuleRfidUhfRM87X)mModule).getIdleTime();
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setIdleTime(int)
         */
        public override void setIdleTime(int time)
        {
            assertAction();

            lock (mModule) {

                // Idle time must lie in [offTimeMin(), offTimeMax()], inclusive, with no 20
                // allowance below the minimum as there is for inventory time.
                if (mTxOnOffTime.offTimeMax() < time || mTxOnOffTime.offTimeMin() > time)
                {
                    // As with inventory time, the rejection is thrown without touching the reader
                    // error or the module. Example: if offTimeMin() is 0, a time of -1 fails.
                    ATException e = new ATException(ResultCode.InvalidParameter);
                    ATLog.e(TAG, e, "ERROR. setIdleTime({0}) - [min:{1}, max:{2}]", time, mTxOnOffTime.offTimeMin(), mTxOnOffTime.offTimeMax());
                    throw e;
                }


                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setIdleTime(time);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setIdleTime({0}) - Failed to set idle time [{1}]", time, mReader.getLastError());
                    throw e;
                }

                // As with inventory time, the cached off-time changes only after the module call
                // succeeds.
                mTxOnOffTime.setOffTimeFCC(time);
                // Cleared only after both the module accepted the value and the cached off-time
                // was updated.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setIdleTime({0})", time);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getLimitTagCount()
         */
        public override int getLimitTagCount() {
            // Throws rather than returning a code, unlike the unsupported 6B methods, which return
            // NOT_SUPPORTED.
            throw new ATException(ResultCode.NotSupported);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setLimitTagCount(int)
         */
        public override void setLimitTagCount(int count) {
            // Not supported by this module. It throws before any state check, so the reader error
            // keeps its previous value.
            throw new ATException(ResultCode.NotSupported);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getSameTagReportTime()
         */
        public override int getSameTagReportTime() {
            // Throws NotSupported with no module call and no change to the reader's last error.
            throw new ATException(ResultCode.NotSupported);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setSameTagReportTime(int)
         */
        public override void setSameTagReportTime(int time) {
            // Throws NotSupported before touching the reader or the module.
            throw new ATException(ResultCode.NotSupported);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getReportMode()
         */
        public override bool getReportMode()
        {
            // The report mode is stored as a number on the module; 1 and above read as true and 0
            // or below as false.
            bool enabled = false;

            assertAction();

            lock (mModule) {

                try
                {
                    // The comparison is greater than zero, so a module value of 2 would also read
                    // as true.
                    enabled = ((ATModuleRfidUhfRM87X)mModule).getReportMode() > 0 ? true : false;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getReportMode() - Failed to get report mode [%s]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getReportMode() - [%s]", enabled);
            return enabled;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setReportMode(boolean)
         */
        public override void setReportMode(bool enabled)
        {
            // Sends 1 for true and 0 for false. Nothing is cached here, so getReportMode always
            // asks the module.
            assertAction();

            lock (mModule) {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setReportMode(enabled ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setReportMode(%s) - Failed to set report mode [%s]", enabled, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setReportMode(%s)", enabled);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getReadTidLength()
         */
        public override int getReadTidLength() {
            // Throws NotSupported; no TID length is read or stored by this class.
            throw new ATException(ResultCode.NotSupported);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setReadTidLength(int)
         */
        public override void setReadTidLength(int length) {
            // Throws NotSupported before any check, so length is never inspected.
            throw new ATException(ResultCode.NotSupported);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getAlgorithmType()
         */
        public override AlgorithmType getAlgorithmType()
        {
            // Always reports FixedQ without asking the module. Only the action check and the error
            // reset take place.
            AlgorithmType type = AlgorithmType.FixedQ;

            assertAction();

            lock (mModule)
            {
                // Taking the lock orders this reset after any module call that another thread is
                // making under the same lock.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getAlgorithmType() - [{0}]", type);
            return type;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setAlgorithmType(com.draderio.lib.module.rfid.uhf.types.AlgorithmType)
         */
        public override void setAlgorithmType(AlgorithmType type) {
            // Sends nothing to the module. The type only reaches the log.
            assertAction();

            lock (mModule)
            {
                mReader.resetError();
            }

            // The logged type is the only trace of the argument.
            ATLog.i(TAG, LEVEL, "INFO. setAlgorithmType({0})", type);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getStartQ()
         */
        public override int getStartQ() {
            // The start Q is read from the module as a plain int with no conversion.
            int value = 0;

            assertAction();

            lock (mModule)
            {

                try
                {
                    value = ((ATModuleRfidUhfRM87X)mModule).getStartQ();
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setStartQ(int)
         */
        public override void setStartQ(int value)
        {
            // The value is not compared with the min Q or max Q before it is sent, so any check is
            // left to the module.
            assertAction();

            lock (mModule)
            {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setStartQ(value);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getMinQ()
         */
        public override int getMinQ() {
            // Reads the module's minimum Q without any conversion or caching.
            int value = 0;

            assertAction();

            lock (mModule)
            {

                try
                {
                    value = ((ATModuleRfidUhfRM87X)mModule).getMinQ();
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setMinQ(int)
         */
        public override void setMinQ(int value)
        {
            // Sent as given, with no check against the current start Q or max Q.
            assertAction();

            lock (mModule)
            {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMinQ(value);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getMaxQ()
         */
        public override int getMaxQ() {
            // Reads the module's maximum Q without any conversion or caching.
            int value = 0;

            assertAction();

            lock (mModule)
            {

                try
                {
                    value = ((ATModuleRfidUhfRM87X)mModule).getMaxQ();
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setMaxQ(int)
         */
        public override void setMaxQ(int value)
        {
            // Sent as given. A value the module rejects comes back as an ATException after
            // setException has recorded it.
            assertAction();

            lock (mModule)
            {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMaxQ(value);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getFreqTable()
         */
        public override FreqTableList getFreqTable() {
            // currentMask lists the enabled channels and totalMask the available ones. The switch
            // below sets both to the same value.
            long currentMask = 0;
            long totalMask = 0;
            // Assigned inside the lock on every path that reaches the return, so the method
            // returns a table or throws.
            FreqTableList table = null;

            // Local channel tables, one array per region. An array's position i corresponds to bit
            // i of the mask built below. Their lengths set the mask widths: KR 16, NA 50, EU 4, BZ
            // 23, PE 25, SG 10, MY 8, AU 12, HK 10, BR 35, NZ 11, TW 11, ID 4, JP1W 6, JP 6, VN
            // 10.
            int[] KR = new int[] { 
                920625, 
                920875, 
                921125,
                921375, 
                921625, 
                921875,
                922125, 
                922375, 
                922625,
                922875, 
                923125, 
                923375,
                923625, 
                923875, 
                924125,
                924375
            };
            // Ascending values with a spacing of 500 between neighbours, which gives 50 entries
            // from the first value to the last.
            int[] NA = new int[] {
                902750, 
                903250,
                903750, 
                904250,
                904750, 
                905250,
                905750, 
                906250,
                906750,
                907250,
                907750,
                908250,
                908750,
                909250,
                909750,
                910250,
                910750,
                911250,
                911750,
                912250,
                912750,
                913250,
                913750,
                914250,
                914750,
                915250,
                915750,
                916250,
                916750,
                917250, 
                917750,
                918250,
                918750,
                919250,
                919750,
                920250,
                920750,
                921250,
                921750,
                922250,
                922750,
                923250,
                923750,
                924250,
                924750,
                925250,
                925750,
                926250,
                926750,
                927250,
            };
            // Ascending with a spacing of 600 between neighbours.
            int[] EU = new int[] {
                865700, 
                866300, 
                866900, 
                867500 
            };
            int[] BZ = new int[] {
                916250, 
                916750, 
                917250, 
                917750, 
                918250, 
                918750, 
                919250, 
                919750, 
                920250, 
                920750, 
                921250, 
                921750, 
                922250, 
                922750,
                923250, 
                923750, 
                924250, 
                924750, 
                925250, 
                925750, 
                926250, 
                926750, 
                927250
            };
            int[] PE = new int[] {
                915250, 
                915750, 
                916250, 
                916750, 
                917250, 
                917750, 
                918250, 
                918750, 
                919250, 
                919750, 
                920250, 
                920750,
                921250,
                921750,
                922250,
                922750,
                923250,
                923750,
                924250,
                924750,
                925250,
                925750,
                926250,
                926750,
                927250
            };
            int[] SG = new int[] {
                920250, 
                920750, 
                921250, 
                921750,
                922250,
                922750,
                923250, 
                923750,
                924250,
                924750
            };
            int[] MY = new int[] {
                919250, 
                919750, 
                920250, 
                920750,
                921250,
                921750,
                922250,
                922750
            };
            int[] AU = new int[] {
                920250, 
                920750, 
                921250, 
                921750,
                922250,
                922750,
                923250, 
                923750,
                924250,
                924750,
                925250,
                925750
            };
            int[] HK = new int[] {
                920250, 
                920750, 
                921250, 
                921750,
                922250,
                922750,
                923250, 
                923750,
                924250,
                924750
            };
            // Two ascending runs with a spacing of 500. The first run has 10 entries and the
            // second 25, with a jump between 907250 and 915250.
            int[] BR = new int[] {
                902750,
                903250,
                903750,
                904250,
                904750,
                905250,
                905750,
                906250,
                906750,
                907250,
                915250, 
                915750, 
                916250, 
                916750, 
                917250, 
                917750,
                918250,
                918750,
                919250,
                919750,
                920250,
                920750,
                921250,
                921750,
                922250,
                922750,
                923250, 
                923750,
                924250,
                924750,
                925250,
                925750,
                926250,
                926750,
                927250
            };
            int[] NZ = new int[] {
                922250, 
                922750, 
                923250, 
                923750,
                924250,
                924750,
                925250, 
                925750,
                926250,
                926750,
                927250
            };
            int[] TW = new int[] {
                922250, 
                922750, 
                923250, 
                923750,
                924250,
                924750,
                925250, 
                925750,
                926250,
                926750,
                927250
            };
            int[] ID = new int[] {
                923250, 
                923750,
                924250,
                924750
            };
            int[] JP1W = new int[] {
                917300, 
                917900, 
                918500, 
                919100, 
                919700, 
                920300
            };
            // Ascending, but the spacing is uneven: 1200 for the first three steps and 200 for the
            // last two.
            int[] JP = new int[] {
                916800, 
                918000, 
                919200, 
                920400, 
                920600, 
                920800
            };
            int[] VN = new int[] {
                920250, 
                920750, 
                921250, 
                921750,
                922250,
                922750,
                923250, 
                923750,
                924250,
                924750
            };
            // Holds a fresh copy of one table after the switch, so the FreqTableList never shares
            // a local array.
            int[] channels = null;

            // Runs after all the arrays have been built, so they are allocated even when the call
            // is refused.
            assertAction();

            lock (mModule)
            {
                // The band comes from the static globalBand field. That field is refreshed by
                // getGlobalBand and setGlobalBand; this method does not query the module. Any band
                // without a case leaves channels null and both masks 0.
                switch (globalBand) {
                    case GlobalBandType.NorthAmerica:
                        // totalMask has one bit set for each channel in the chosen table, and
                        // every channel starts out enabled. For example, EU has 4 entries, so 2^4
                        // - 1 = 15, which sets bits 0 to 3. NA has 50 entries, giving 2^50 - 1. A
                        // double holds that value exactly because it is below 2^53, so the cast to
                        // long loses nothing.
                        currentMask = totalMask = (long) (Math.Pow(2, NA.Length) - 1);
                        channels = NA.ToArray();
                        break;
        
                    // Each case below follows the same pattern: both masks get one bit per entry
                    // of the table it names, and channels gets a copy of that same table, which
                    // keeps the mask width and the array length in step.
                    case GlobalBandType.Europe:
                        currentMask = totalMask = (long) (Math.Pow(2, EU.Length) - 1);
                        channels = EU.ToArray();
                        break;
        
                    case GlobalBandType.Japan1W:
                        currentMask = totalMask = (long) (Math.Pow(2, JP.Length) - 1);
                        channels = JP.ToArray();
                        break;

                    case GlobalBandType.Korea:
                        currentMask = totalMask = (long) (Math.Pow(2, JP1W.Length) - 1);
                        channels = JP1W.ToArray();
                        break;

                    case GlobalBandType.China:
                        currentMask = totalMask = (long) (Math.Pow(2, KR.Length) - 1);
                        channels = KR.ToArray();
                        break;

                    // Uruguay uses the BZ table of 23 entries, so both masks become 2^23 - 1 =
                    // 8388607.
                    case GlobalBandType.Uruguay:
                        currentMask = totalMask = (long) (Math.Pow(2, BZ.Length) - 1);
                        channels = BZ.ToArray();
                        break;
        
                    case GlobalBandType.Peru:
                        currentMask = totalMask = (long) (Math.Pow(2, PE.Length) - 1);
                        channels = PE.ToArray();
                        break;
        
                    case GlobalBandType.Singapore:
                        currentMask = totalMask = (long) (Math.Pow(2, SG.Length) - 1);
                        channels = SG.ToArray();
                        break;
        
                    case GlobalBandType.Malaysia:
                        currentMask = totalMask = (long) (Math.Pow(2, MY.Length) - 1);
                        channels = MY.ToArray();
                        break;
        
                    case GlobalBandType.Australia:
                        currentMask = totalMask = (long) (Math.Pow(2, AU.Length) - 1);
                        channels = AU.ToArray();
                        break;
        
                    case GlobalBandType.Hongkong:
                        currentMask = totalMask = (long) (Math.Pow(2, HK.Length) - 1);
                        channels = HK.ToArray();
                        break;
        
                    // Brazil's table has 35 entries, so 2^35 - 1 = 34359738367 sets bits 0 to 34.
                    case GlobalBandType.Brazil:
                        currentMask = totalMask = (long) (Math.Pow(2, BR.Length) - 1);
                        channels = BR.ToArray();
                        break;
        
                    case GlobalBandType.Newzealand:
                        currentMask = totalMask = (long) (Math.Pow(2, NZ.Length) - 1);
                        channels = NZ.ToArray();
                        break;

                    case GlobalBandType.Taiwan:
                        currentMask = totalMask = (long) (Math.Pow(2, TW.Length) - 1);
                        channels = TW.ToArray();
                        break;
        
                    // Indonesia's 4 entries give the same mask value, 15, as Europe, but with a
                    // different channel list.
                    case GlobalBandType.Indonesia:
                        currentMask = totalMask = (long) (Math.Pow(2, ID.Length) - 1);
                        channels = ID.ToArray();
                        break;
        
                    case GlobalBandType.Vietnam:
                        currentMask = totalMask = (long) (Math.Pow(2, VN.Length) - 1);
                        channels = VN.ToArray();
                        break;
                }
        
                // The number of table entries follows from totalMask, and entry i takes
                // channels[i]. The mask and the channel array must therefore come from the same
                // table.
                table = new FreqTableList(currentMask, totalMask);
        
                // Only ATException is caught inside the loop. Any other exception passes through
                // without updating the reader error.
                for (int i = 0; i < table.getCount(); i++) {
                
                    try
                    {
                        table.setFrequency(i, channels[i]);
                    }
                    catch (ATException e)
                    {
                        // A failure while filling an entry is recorded as the reader error and
                        // thrown, and the partly filled table is discarded.
                        mReader.setLastError(e.getCode());
                        mReader.checkError();
                        ATLog.e(TAG, e, "ERROR. getFreqTable() - Failed to get frequency [%s]", mReader.getLastError());
                        throw e;
                    }
                }

                /*
                 * channel sorting ASC
                 */
                table.sort();

                // resetError happens only after every entry has been filled and the table has been
                // sorted.
                mReader.resetError();
            }

            // The table's text for the log is built after the lock has been released.
            ATLog.i(TAG, LEVEL, "INFO. getFreqTable() - [%s]", table.ToString());
            return table;
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setFreqTable(com.draderio.lib.module.rfid.uhf.parameters.FreqTableList)
         */
        public override void setFreqTable(FreqTableList table) {
            // The table is read, but nothing is sent to the module.
            table.getTable();

            // getTable is called before assertAction, so a null table throws
            // NullReferenceException even while the reader is busy.
            assertAction();

            lock (mModule)
            {
                // The only state change is clearing the reader's last error.
                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setFreqTable([%s])", table.ToString());
        }

        public override SelectFlag getSelectFlag()
        {
            // The method either returns the converted module value or throws, so a failed read
            // never returns NotUsed.
            SelectFlag selFlag = SelectFlag.NotUsed;

            assertAction();

            lock (mModule)
            {
                try
                {
                    // The module code is mapped to the enum through EnumExtension.valueOf. The
                    // default applies only when the call throws.
                    selFlag = (SelectFlag)EnumExtension.valueOf(typeof(SelectFlag), ((ATModuleRfidUhfRM87X)mModule).getSelectFalg());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectFlag() - Failed to get select flag [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectFlag() - [{0}]", selFlag);
            return selFlag;
        }

        public override void setSelectFlag(SelectFlag flag)
        {
            assertAction();

            lock (mModule)
            {

                // The enum is sent as flag.getCode(), and getSelectFlag reads the module value
                // back through EnumExtension.valueOf.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setSelectFlag(flag.getCode());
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

        public override SessionFlag getSessionFlag()
        {
            // AB is only the starting value. A successful read replaces it, and a failed read
            // throws.
            SessionFlag sesFlag = SessionFlag.AB;

            assertAction();

            lock (mModule)
            {

                try
                {
                    sesFlag = (SessionFlag)EnumExtension.valueOf(typeof(SessionFlag), ((ATModuleRfidUhfRM87X)mModule).getSessionFalg());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSessionFlag() - Failed to get session flag [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSessionFlag() - [{0}]", sesFlag);
            return sesFlag;
        }

        public override void setSessionFlag(SessionFlag flag)
        {
            assertAction();

            lock (mModule)
            {

                // The session flag is sent as its numeric code, in its own module call and
                // separate from the session target.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setSessionFlag(flag.getCode());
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

        public override SessionTarget getSessionTarget()
        {
            // S0 is only the starting value. The module's code is converted through
            // EnumExtension.valueOf, and a failure is rethrown.
            SessionTarget sesTarget = SessionTarget.S0;

            assertAction();

            lock (mModule)
            {

                try
                {
                    sesTarget = (SessionTarget)EnumExtension.valueOf(typeof(SessionTarget), ((ATModuleRfidUhfRM87X)mModule).getSessionTarget());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSessionTarget() - Failed to get session target [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSessionTarget() - [{0}]", sesTarget);
            return sesTarget;
        }

        public override void setSessionTarget(SessionTarget target)
        {
            assertAction();

            lock (mModule)
            {

                // Only the target's code is sent; the session flag on the module is not touched.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setSessionTarget(target.getCode());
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
        public override void setSession(SessionTarget target, SessionFlag flag)
        {
            assertAction();

            lock (mModule)
            {

                // Target and flag go to the module in one call, covered by a single assertAction
                // and lock, instead of two separate setter calls.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setSession(target.getCode(), flag.getCode());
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
        /// index selects one of the module's select masks. It is passed through unchecked, so an
        /// out-of-range index is left for the module to reject.
        /// </summary>
        public override bool getSelectMask6cEnabled(int index)
        {
            bool used = false;

            assertAction();

            lock (mModule)
            {

                try
                {
                    // A module value above 0 means the mask at index is in use.
                    used = ((ATModuleRfidUhfRM87X)mModule).getMask6cUsed(index) > 0 ? true : false;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6cEnabled({0}) - Failed to get mask 6c enabled [{1}]", index, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6cEnabled({0}) - [{1}]", index, used);
            return used;
        }

        public override void setSelectMask6cEnabled(int index, bool enabled)
        {
            assertAction();

            lock (mModule)
            {

                // Sends 1 or 0 for the mask at index; the other fields of that mask stay
                // unchanged.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMask6cUsed(index, enabled ? 1 : 0);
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

        public override Mask6cTarget getSelectMask6cTarget(int index)
        {
            // SL is only the starting value. The result always comes from the module or the method
            // throws.
            Mask6cTarget target = Mask6cTarget.SL;

            assertAction();

            lock (mModule)
            {
                try
                {
                    target = (Mask6cTarget)EnumExtension.valueOf(typeof(Mask6cTarget), ((ATModuleRfidUhfRM87X)mModule).getMask6cTarget(index));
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

        public override void setSelectMask6cTarget(int index, Mask6cTarget target)
        {
            assertAction();

            lock (mModule)
            {

                // The target is sent as its numeric code for the mask at index.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMask6cTarget(index, target.getCode());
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getSelectMask6cAction(int)
         */
        public override Mask6cAction getSelectMask6cAction(int index)
        {
            // AB is only the starting value and is replaced by the module's converted code on
            // success.
            Mask6cAction action = Mask6cAction.AB;

            assertAction();

            lock (mModule)
            {

                try
                {
                    action = (Mask6cAction)EnumExtension.valueOf(typeof(Mask6cAction), ((ATModuleRfidUhfRM87X)mModule).getMask6cAction(index));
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setSelectMask6cAction(int, com.draderio.lib.module.rfid.uhf.types.Mask6cAction)
         */
        public override void setSelectMask6cAction(int index, Mask6cAction action)
        {
            assertAction();

            lock (mModule)
            {

                // The action is sent as its numeric code for the mask at index.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMask6cAction(index, action.getCode());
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getSelectMask6cBank(int)
         */
        public override BankType getSelectMask6cBank(int index)
        {
            BankType bank = BankType.EPC;

            assertAction();

            lock (mModule)
            {

                try
                {
                    // NONE is reported as EPC, matching setSelectMask6cBank, which stores EPC
                    // whenever NONE is given.
                    bank = (BankType)EnumExtension.valueOf(typeof(BankType), ((ATModuleRfidUhfRM87X)mModule).getMask6cBank(index));
                    // A Reserved bank from the module is reported as EPC, the same substitution
                    // that setSelectMask6cBank makes before writing.
                    if (bank == BankType.Reserved) {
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setSelectMask6cBank(int, com.draderio.lib.module.rfid.uhf.types.BankType)
         */
        public override void setSelectMask6cBank(int index, BankType bank)
        {
            assertAction();

            lock (mModule)
            {
                // NONE is replaced with EPC before anything is sent, so the module is never given
                // NONE as a bank.
                if (bank == BankType.Reserved) {
                    // Because of this substitution, Reserved can never be set as a mask bank
                    // through this method; the log then shows EPC.
                    bank = BankType.EPC;
                }

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMask6cBank(index, bank.getCode());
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getSelectMask6cOffset(int)
         */
        public override int getSelectMask6cOffset(int index)
        {
            // Returns the module's offset for the mask at index as a plain int.
            int offset = 0;

            assertAction();

            lock (mModule)
            {

                try
                {
                    offset = ((ATModuleRfidUhfRM87X)mModule).getMask6cOffset(index);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setSelectMask6cOffset(int, int)
         */
        public override void setSelectMask6cOffset(int index, int offset)
        {
            assertAction();

            lock (mModule)
            {

                // The offset is sent unchecked for the mask at index.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMask6cOffset(index, offset);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getSelectMask6cPattern(int)
         */
        public override Mask6cPattern getSelectMask6cPattern(int index)
        {
            // The module returns the pattern as a string and int pair, which Mask6cPattern takes
            // directly. A failed read throws, so null is never returned.
            Mask6cPattern pattern = null;

            assertAction();

            lock (mModule)
            {

                try
                {
                    pattern = new Mask6cPattern(((ATModuleRfidUhfRM87X)mModule).getMask6cPattern(index));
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setSelectMask6cPattern(int, com.draderio.lib.module.rfid.uhf.parameters.Mask6cPattern)
         */
        public override void setSelectMask6cPattern(int index, Mask6cPattern pattern)
        {
            assertAction();

            lock (mModule)
            {

                // The pattern's text and its length are passed to the module as separate
                // arguments.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMask6cPattern(index, pattern.getPattern(), pattern.getLength());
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
        /// Only the enabled flag, bank and pattern are read from the module. Target, action and
        /// offset keep the initial values declared here.
        /// </summary>
        public override SelectMask6cParam getSelectMask6c(int index)
        {
            bool used = false;
            Mask6cTarget target = Mask6cTarget.S0;
            Mask6cAction action = Mask6cAction.AB;
            BankType bank = BankType.EPC;
            // The offset passed to the result is fixed at 16.
            int offset = 16;
            // Assigned only in the try below. If that read throws, the method rethrows, so pattern
            // is never used unassigned.
            KeyValuePair<string, int> pattern;
            SelectMask6cParam param = null;
            // Casting a null mModule gives null without error, so a missing module is still
            // reported by assertAction.
            ATModuleRfidUhfRM87X module = (ATModuleRfidUhfRM87X)mModule;

            assertAction();

            lock (mModule)
            {
                try
                {
                    used = ((ATModuleRfidUhfRM87X)mModule).getMask6cUsed(index) > 0 ? true : false;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c used [{1}]", index, mReader.getLastError());
                    throw e;
                }

                try {
                    // Reserved becomes EPC here as well, matching getSelectMask6cBank.
                    bank = (BankType) EnumExtension.valueOf(typeof(BankType), module.getMask6cBank(index));
                    if (bank == BankType.Reserved) {
                        bank = BankType.EPC;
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
                    pattern = module.getMask6cPattern(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getSelectMask6c({0}) - Failed to get mask 6c pattern [{1}]", index, mReader.getLastError());
                    throw e;
                }

                // Reached only when all three reads succeeded. A failure in a later read discards
                // the values already read.
                mReader.resetError();
            }

            // Built outside the lock from the three module values and the fixed target, action and
            // offset.
            param = new SelectMask6cParam(used, target, action, bank, offset, pattern);
            ATLog.i(TAG, LEVEL, "INFO. getSelectMask6c({0}) - [{1}]", index, param);
            return param;
        }

        /// <summary>
        /// Writes the enabled flag, bank and pattern in that order, each as its own module call. If
        /// a later call fails, the earlier writes stay in effect.
        /// </summary>
        public override void setSelectMask6c(int index, SelectMask6cParam param) {
            assertAction();

            lock (mModule) {

                // The cast is done inside the lock, after assertAction has confirmed that a module
                // exists.
                ATModuleRfidUhfRM87X module = (ATModuleRfidUhfRM87X) mModule;

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setMask6cUsed(index, param.isUsed() ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c used [{2}]", index, param, mReader.getLastError());
                    throw e;
                }

                try {
                    // getBank is read inside the try, but only an ATException from the module
                    // write is caught.
                    BankType bank = param.getBank();
                    // NONE becomes EPC, as in setSelectMask6cBank.
                    if (bank == BankType.Reserved) {
                        bank = BankType.EPC;
                    }
                    module.setMask6cBank(index, bank.getCode());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setSelectMask6c({0}, [{1}]) - Failed to set mask 6c bank [{2}]", index, param, mReader.getLastError());
                    throw e;
                }

                try
                {
                    // The param's pattern and length are sent directly. Its target, action and
                    // offset are not sent by this method.
                    module.setMask6cPattern(index, param.getPattern(), param.getLength());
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
        /// Returns the number of EPC masks that the module reports.
        /// </summary>
        public override int getEpcMaskCount()
        {
            int count = 0;

            assertAction();

            lock (mModule)
            {
                try
                {
                    count = ((ATModuleRfidUhfRM87X)mModule).getEpcMaskCount();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getEpcMaskCount() - Failed to get rfid version [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getEpcMaskCount() - [{0}]", count);
            return count;
        }

        public override bool getEpcMaskMatchMode()
        {
            bool enabled = false;

            assertAction();

            lock (mModule)
            {

                try
                {
                    // A module value above 0 is reported as true.
                    enabled = ((ATModuleRfidUhfRM87X)mModule).getEpcMaskMatchMode() > 0 ? true : false;
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getEpcMaskMatchMode() - Failed to get epc mask match mode [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getEpcMaskMatchMode() - [{0}]", enabled);
            return enabled;
        }

        public override void setEpcMaskMatchMode(bool enabled)
        {
            assertAction();

            lock (mModule)
            {

                // true is sent as 1 and false as 0.
                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setEpcMaskMatchMode(enabled ? 1 : 0);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. setEpcMaskMatchMode({0}) - Failed to set epc mask match mode [{1}]", enabled, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. setEpcMaskMatchMode({0})", enabled);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#clearEpcMask()
         */
        public override void clearEpcMask()
        {
            // Clears all EPC masks in a single module call.
            assertAction();

            lock (mModule)
            {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).clearEpcMask();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. clearEpcMask() - Failed to clear epc mask [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. clearEpcMask()");

        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#addEpcMask(com.draderio.lib.module.rfid.uhf.parameters.EpcMaskParam)
         */
        public override void addEpcMask(EpcMaskParam param)
        {
            // Offset, length and pattern are sent in that order as one module call.
            assertAction();

            lock (mModule)
            {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).addEpcMask(param.getOffset(), param.getLength(), param.getPattern());
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. addEpcMask([{0}]) - Failed to add epc mask [{1}]", param, mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. addEpcMask([{0}])", param);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getEpcMask(int)
         */
        public override EpcMaskParam getEpcMask(int index)
        {
            // Does not call assertAction, so it runs even while an operation is in progress.
            List<object> values = null;
            EpcMaskParam mask;

            lock (mModule)
            {

                try
                {
                    values = ((ATModuleRfidUhfRM87X)mModule).getEpcMask(index);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getEpcMask({0}) - Failed to get epc mask [{1}]", index, mReader.getLastError());
                    throw e;
                }

                // The reader error is cleared inside the lock, and the returned list is read only
                // after the lock has been released.
                mReader.resetError();
            }

            // The module's list is read by position as offset, length and pattern, and the casts
            // require exactly those types.
            mask = new EpcMaskParam((int)values[0], (int)values[1], (String) values[2]);
            // The built mask is logged and returned; nothing is cached.
            ATLog.i(TAG, LEVEL, "INFO. getEpcMask({0}) - [{1}]", index, mask);
            return mask;
        }

        /// <summary>
        /// Returns the module's current link profile as a plain int.
        /// </summary>
        public override int getCurrentLinkProfile() {
            int value = 0;

            assertAction();

            lock (mModule)
            {

                try
                {
                    value = ((ATModuleRfidUhfRM87X) mModule).getCurrentLinkProfile();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getCurrentLinkProfile() - Failed to get current Link Profile [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getCurrentLinkProfile() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// index is passed to the module unchecked. The failure log here does not include the
        /// reader error.
        /// </summary>
        public override void setCurrentLinkProfile(int index) {
            assertAction();

            lock (mModule)
            {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setCurrentLinkProfile(index);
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
        /// Returns the module's default link profile as a plain int.
        /// </summary>
        public override int getDefaultLinkProfile() {
            int value = 0;

            assertAction();

            lock (mModule)
            {

                try
                {
                    value = ((ATModuleRfidUhfRM87X)mModule).getDefaultLinkProfile();
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getDefaultLinkProfile() - Failed to get default Link Profile [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getDefaultLinkProfile() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Only logs. Unlike the other setters, there is no action check and no module call.
        /// </summary>
        public override void setDefaultLinkProfile(int index) {
            ATLog.i(TAG, LEVEL, "INFO. setDefaultLinkProfile({0})", index);
        }

        public override int getDefaultInvTagtype() {
            // For example, a module code of 4 gives 2, and a code of 1 gives 0.
            int value = 0;

            assertAction();

            lock (mModule)
            {

                try
                {
                    int tag = ((ATModuleRfidUhfRM87X)mModule).getDefaultInvTagtype();
                    // Module code 2 maps to 1, 4 maps to 2, and any other code to 0.
                    if (tag == 2) {
                        value = 1;
                    }
                    else if (tag == 4) {
                        value = 2;
                    }
                    else {
                        value = 0;
                    }
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, e, "ERROR. getDefaultInvTagtype() - Failed to get default Inventroy tag type [{0}]", mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
            }

            ATLog.i(TAG, LEVEL, "INFO. getDefaultInvTagtype() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// index is sent as given, without the 2 and 4 to 1 and 2 translation that
        /// getDefaultInvTagtype applies when reading.
        /// </summary>
        public override void setInventoryTagtype(int index) {
            assertAction();

            lock (mModule)
            {

                try
                {
                    ((ATModuleRfidUhfRM87X)mModule).setInventoryTagtype(index);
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

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#getCwDelay()
         */
        public override int getCwDelay() {
            // Throws NotSupported before any module or action check.
            throw new ATException(ResultCode.NotSupported);
        }

        /* (non-Javadoc)
         * @see com.draderio.lib.module.rfid.uhf.ATRfidUhf#setCwDelay(int)
         */
        public override void setCwDelay(int time) {
            // Throws NotSupported, so time is never read.
            throw new ATException(ResultCode.NotSupported);
        }
        #region Implements
        /// <summary>
        /// Module callbacks are forwarded to the listeners first and logged afterwards.
        /// </summary>
        public void onReadTag(string tag, object parameters)
        {
            // Takes no lock on mModule and does not change the action state; it only forwards the
            // tag and logs it.
            mListeners.generateRfidUhfReadTag(this, tag, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onReadTag([{0}])", tag);
        }

        /// <summary>
        /// epc and data are forwarded as they arrive, together with the module's result code for
        /// the access command.
        /// </summary>
        public void onAccessResult(ResultCode code, ActionType action, string epc, string data, object parameters)
        {
            // The module's action type is converted with ActionUtil before it reaches the
            // listeners.
            mListeners.generateRfidUhfAccessResult(this, code, ActionUtil.getAction(action), epc, data, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onAccessResult({0}, {1}, [{2}], [{3}])", code, action, epc, data);
        }

        public void onPowerGainChanged(int power, object parameters)
        {
            // Forwards the new power value without updating mPowerRange or any other field.
            mListeners.generateRfidUhfPowerGainChangedEventArgs(this, power, parameters);
            ATLog.i(TAG, LEVEL, "INFO. onPowerGainChanged({0})", power);
        }
        #endregion

        #endregion


        /// <summary>
        /// Throws INVALID_OBJECT when there is no module and NOT_SUPPORTED when its type is NONE.
        /// The reader error is set before each throw.
        /// </summary>
        protected void assertModule()
        {
            // Checked first, so getType is never called on a null module.
            if (mModule == null)
            {
                mReader.setLastError(ResultCode.InvalidModule);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to invalid module object");
                throw new ATException(ResultCode.InvalidModule);
            }

            // A module whose type is None exists, but it is treated as unsupported.
            if (mModule.getType() == ModuleRfidUhfType.None)
            {
                mReader.setLastError(ResultCode.NotSupported);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to not supported");
                // The thrown code is read back from the reader, so it equals the NotSupported
                // value just stored.
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// On top of the module check, rejects any call made while an action other than NONE is
        /// recorded, with IN_OPERATION.
        /// </summary>
        protected void assertAction()
        {
            // Module errors take priority over the busy check, because assertModule throws first.
            assertModule();

            // Only Stop counts as idle. Any other recorded action, including one left by a
            // successful inventory or access command, is refused.
            if (mReader.getAction() != ActionState.Stop)
            {
                mReader.setLastError(ResultCode.InOperation);
                ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation");
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// Prepares the module for a single tag access. It reads the continuous-mode setting into
        /// mIsContinuousMode, switches continuous mode off, and only then records the action on the
        /// reader. If either module call fails, the reader error is updated and an ATException is
        /// thrown. In that case the action state is left as it was, so callers can return without
        /// having to reset it.
        /// </summary>
        protected void setAction(ActionState action, string password)
        {
            // Callers run assertAction first, so mModule is not null when this cast happens.
            ATModuleRfidUhfRM87X module = (ATModuleRfidUhfRM87X)mModule;
            // The normalised password is used only in the log lines below.
            password = StringUtil.getNull(password);

            try
            {
                // The saved value must be read before continuous mode is switched off below.
                // checkError writes this value back to the module, so reading it after the switch
                // would always restore 0.
                mIsContinuousMode = module.getContinuousMode() > 0 ? true : false;
            }
            catch (ATException e)
            {
                // The exception's code becomes the reader error before the reader's checkError is
                // called. The new exception then carries whatever code the reader reports
                // afterwards.
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to get continuous mode", action.toString(), maskSecret(password));
                throw new ATException(mReader.getLastError());
            }

            try
            {
                // Continuous mode is forced to 0 for the duration of a read, write, lock,
                // permanent lock or kill. Any value greater than 0 counts as enabled when it is
                // read back.
                module.setContinuousMode(0);
            }
            catch (ATException e)
            {
                // Reached after mIsContinuousMode has already been overwritten with the value read
                // above.
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. setAction({0}, [{1}]) - Failed to disable continuous mode", action.toString(), maskSecret(password));
                throw new ATException(mReader.getLastError());
            }

            // The action is recorded last, so a failure in either module call leaves the reader
            // with no action in progress.
            mReader.setAction(action);
        }

        /// <summary>
        /// Used on the failure path of the access methods after setAction has run. It writes the
        /// continuous mode saved by setAction back to the module and then refreshes the reader
        /// error. If the write-back itself fails, that failure code replaces the earlier error and
        /// is returned instead.
        /// </summary>
        protected ResultCode checkError()
        {
            // mIsContinuousMode holds a meaningful value only after setAction has run; the access
            // methods call this only on the path after setAction succeeded.
            try
            {
                ((ATModuleRfidUhfRM87X)mModule).setContinuousMode(mIsContinuousMode ? 1 : 0);
            }
            catch (ATException e)
            {
                // If the write-back throws, its code replaces the module command's error on the
                // reader.
                mReader.setLastError(e.getCode());
                mReader.checkError();
                ATLog.e(TAG, e, "ERROR. checkError() - Failed to restore continuous mode");
                return mReader.getLastError();
            }

            // Reached only when the write-back succeeded. The returned code is still the one set
            // by the failed module call.
            mReader.checkError();
            // Returns the reader's last error after the reader's own checkError has run.
            return mReader.getLastError();
        }

        /// <summary>
        /// Copies the exception code into the reader error and refreshes it. Callers rethrow
        /// afterwards.
        /// </summary>
        protected void setException(ATException e)
        {
            // Every settings method calls this in its catch block before rethrowing the same
            // exception.
            mReader.setLastError(e.getCode());
            mReader.checkError();
        }

        /// <summary>
        /// Only NorthAmerica yields a non-zero mask, with 50 bits set (2^50 - 1). Every other band
        /// returns 0.
        /// </summary>
        protected long getTotalChannelMask(GlobalBandType band)
        {
            long mask = 0;
            // 2^50 - 1 = 1125899906842623 sets bits 0 to 49. The power of two is exact in a
            // double, so it converts to long without loss before the subtraction.
            if (band == GlobalBandType.NorthAmerica)
            {
                mask = ((long)Math.Pow(2, 50)) - 1;
            }
            return mask;
        }

        /// <summary>
        /// An empty or null secret is returned unchanged, and any other value becomes four
        /// asterisks, so the log never shows its length or content.
        /// </summary>
        private static string maskSecret(string secret)
        {
            // For example, a password of any non-empty length is logged as exactly four asterisks,
            // while null stays null.
            return StringUtil.isNullOrEmpty(secret) ? secret : "****";
        }
    }
}
