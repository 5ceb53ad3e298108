/*
 * Reads and writes a reader device's button notify time, button notify method and alert notify
 * method, as three getter/setter pairs. Every method calls assertAction, then locks mDevice, casts
 * it to ATDeviceATx88 and calls the matching device command. On an ATException the code goes to
 * mLastError, checkError runs, the failure is logged and the same exception is rethrown. On
 * success resetError runs while the lock is still held, and an info line is logged after the lock
 * is released.
 */
namespace com.draderio.lib.atx88
{
    #region Import
    using com.draderio.lib.transport;
    using com.draderio.lib.diagnostics;
    using com.draderio.lib.types;
    using com.draderio.lib.atx88.device;
    using com.draderio.lib.reader.types;
    using com.draderio.lib.reader.parameters;
    using com.draderio.lib.util.diagnotics;
    using com.draderio.lib.reader;

    #endregion

    /// <summary>
    /// Abstract, so a concrete subclass must still be created. Its own code only sets TAG and seals
    /// the notify accessors so subclasses cannot override them.
    /// </summary>
    public abstract class ATn88Reader : ATx88Reader
    {
        #region Constructor

        public ATn88Reader(ATransport transport)
        : base(transport)
        {
            // TAG is assigned after the base constructor has run, so log lines from this class
            // carry this type's name.
            TAG = typeof(ATn88Reader).Name;
        }


        public ATn88Reader(int sessionId, ATransport transport)
        : base(sessionId, transport)
        {
            // Same as the other constructor, but it also passes a session id to the base class.
            TAG = typeof(ATn88Reader).Name;
        }
        #endregion

        #region Public Method (Button notify time)


        /// <summary version="1.2.3">
        /// Refer to interface definition.
        /// </summary>
        /// <returns></returns>
        public sealed override NotifyTimeType getButtonNotifyTime()
        {
            NotifyTimeType result = default(NotifyTimeType);

            // assertAction runs before the lock is taken, so the state check does not wait on
            // other device calls.
            assertAction();
            // Locking mDevice serializes these device commands with any other code that locks the
            // same object.
            lock (mDevice)
            {
                try
                {
                    // The device returns an integer term, which valueOf maps back to a
                    // NotifyTimeType. setButtonNotifyTime sends (int)time, so the two methods
                    // round-trip through the same integer.
                    result = (NotifyTimeType)EnumExtension.valueOf(typeof(NotifyTimeType), ((ATDeviceATx88)mDevice).getNotifyTerm());
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    // mLastError is stored before checkError runs, so checkError can see the new
                    // code.
                    checkError();

                    ATLog.e(TAG, e, "ERROR. getButtonNotifyTime() - Failed to get button notify time [{0}]", e.getCode());
                    // Rethrowing skips resetError and the info log, so mLastError keeps the
                    // failure code.
                    throw e;
                }

                // Only reached when the device call succeeds.
                resetError();
            }

            ATLog.i(TAG, ATEAReader.LEVEL, "INFO. getButtonNotifyTime() - [{0}]", result.toString());

            return result;

        }

        /// <summary version="1.2.3">
        /// Refer to interface definition.
        /// </summary>
        /// <param name="time"></param>
        public sealed override void setButtonNotifyTime(NotifyTimeType time)
        {
            // A failure in assertAction happens before the lock is taken, so mLastError is not
            // touched.
            assertAction();
            lock (mDevice)
            {
                try
                {
                    ((ATDeviceATx88)mDevice).setNotifyTerm((int)time);
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. setButtonNotifyTime([{0}]) - Failed to set button notify time [{1}]", time.toString(), e.getCode());
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, ATEAReader.LEVEL, "INFO. setButtonNotifyTime([{0}])", time);
        }

         /// <summary version="1.2.3">
        /// Refer to interface definition.
        /// </summary>
        /// <returns></returns>
        public sealed override NotifyMethod getButtonNotify()
        {
            // Stays null only when an exception is thrown, and that exits the method, so a caller
            // never receives null.
            NotifyMethod result = null;

            assertAction();
            lock (mDevice)
            {
                try
                {
                    // The device returns the raw notify value, which NotifyMethod wraps.
                    // setButtonNotify sends getValue() back in the same form.
                    result = new NotifyMethod(((ATDeviceATx88)mDevice).getButtonNotify());
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. getButtonNotify() - Failed to get button notify [{0}]", e.getCode());
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, ATEAReader.LEVEL, "INFO. getButtonNotify() - [{0}]", result);

            return result;

        }

        /// <summary version="1.2.3">
        /// Refer to interface definition.
        /// </summary>
        /// <param name="method"></param>
        public sealed override void setButtonNotify(NotifyMethod method)
        {
            // method.getValue() is evaluated inside the try. A null argument raises
            // NullReferenceException, which the ATException handler does not catch, so mLastError
            // is left unchanged.
            assertAction();
            lock (mDevice)
            {
                try
                {
                    ((ATDeviceATx88)mDevice).setButtonNotify(method.getValue());
                }
                catch (ATException e)
                {
                    mLastError = e.getCode();
                    checkError();

                    ATLog.e(TAG, e, "ERROR. setButtonNotify([{0}]) - Failed to set button notify [{1}]", method, e.getCode());
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, ATEAReader.LEVEL, "INFO. setButtonNotify([{0}])", method);
        }

        public sealed override NotifyMethod getAlertNotify()
        {
            NotifyMethod result = null;

            assertAction();
            lock (mDevice)
            {
                try
                {
                    result = new NotifyMethod(((ATDeviceATx88)mDevice).getAlertNotify());

                    // For an ATX556 the BEEP flag is cleared only in the returned object. The
                    // device setting itself is not written, and setAlertNotify sends whatever
                    // value it is given.
                    if (getDeviceType() == DeviceType.ATX556)
                    {
                        result.setMethods(NotifyMethod.BEEP, false);
                    }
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

            ATLog.i(TAG, ATEAReader.LEVEL, "INFO. getAlertNotify() - [{0}]", result);

            return result;
        }

        /// <summary>
        /// Unlike getAlertNotify, this method has no device-type check, so a BEEP flag in method
        /// reaches the device unchanged.
        /// </summary>
        public sealed override void setAlertNotify(NotifyMethod method)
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

                    ATLog.e(TAG, e, "ERROR. setAlertNotify([{0}]) - Failed to set alert notify [{1}]", method, e.getCode());
                    throw e;
                }

                resetError();
            }

            ATLog.i(TAG, ATEAReader.LEVEL, "INFO. setAlertNotify([{0}])", method);
        }
        #endregion
    }
}
