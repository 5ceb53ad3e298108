/*
 * Gives a reader access to its barcode module: decoding control, symbology enable states and raw
 * or typed scanner parameters. Public operations first check the module, and often that the reader
 * is stopped, through assertModule/assertAction. Most then lock on mModule and record the outcome
 * on the reader with setLastError, checkError and resetError. Symbol state is read and written in
 * batches of at most MAX_PARAM entries, and subclasses supply the byte encoding through the
 * abstract getBytes/getSymbolState overloads. Subclasses must assign mModule, mBarcodeNames and
 * mDefaultState before the symbol batch methods or the Encoding property are used, because the
 * constructor leaves mModule null.
 */
using com.draderio.lib.device;
using com.draderio.lib.diagnostics;
using com.draderio.lib.module.barcode.events;
using com.draderio.lib.module.barcode.module;
using com.draderio.lib.module.barcode.parameters;
using com.draderio.lib.module.barcode.ssi.param;
using com.draderio.lib.module.barcode.types;
using System;
using System.Text;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.types;

namespace com.draderio.lib.module.barcode
{
    public abstract class ATBarcode
    {
        /// <summary>
        /// Log level passed to every informational log call in this class.
        /// </summary>
        protected static readonly int LEVEL = com.draderio.lib.util.diagnotics.ATLog.L2;
        /// <summary>
        /// Set in the constructor to the base class name, so subclasses log under "ATBarcode"
        /// unless they reassign it.
        /// </summary>
        protected string TAG;
        /// <summary>
        /// Batch size for symbol state transfers; with 12 names the loops run ceil(12/5)=3 times
        /// over index ranges [0,5), [5,10) and [10,12).
        /// </summary>
        protected static readonly int MAX_PARAM = 5;
        /// <summary>
        /// Null until a subclass assigns it; it is also the lock object that serializes module
        /// calls across the locked methods. getType and PumpEvent tolerate null; the assert methods
        /// turn null into InvalidModule.
        /// </summary>
        protected ATModuleBarcode mModule;
        /// <summary>
        /// Holds the shared action state checked by assertAction and the last error code that every
        /// operation updates.
        /// </summary>
        protected IReader mReader;
        /// <summary>
        /// Full symbology list walked in MAX_PARAM batches by defaultSymbol, enableAllSymbol and
        /// getSymbolState.
        /// </summary>
        protected BarcodeType[] mBarcodeNames;
        /// <summary>
        /// Passed to getBytes with the same start/end range as mBarcodeNames in defaultSymbol, so
        /// its entries are read over the same index range.
        /// </summary>
        protected bool[] mDefaultState;
        protected ATBarcodeEventManager mListeners;
        public abstract bool initMoudle();
        public abstract String getVersion();
        public abstract bool isSuportSelPost();
        public abstract BarcodePostType getSymbolPostState();
        public abstract void setSymbolPostState(BarcodePostType post);
        /// <summary>
        /// Encodes names[start..end) as a parameter request; the batch loops pass an exclusive end
        /// index.
        /// </summary>
        protected abstract byte[] getBytes(BarcodeType[] names, int start, int end);
        protected abstract byte[] getBytes(BarcodeType[] names, bool[] enabled, int start, int end);
        /// <summary>
        /// Encodes names[start..end) with one shared enabled flag, used by enableAllSymbol.
        /// </summary>
        protected abstract byte[] getBytes(BarcodeType[] names, bool enabled, int start, int end);
        /// <summary>
        /// setSymbolState passes the exclusive end index of the batch as the last argument.
        /// </summary>
        protected abstract byte[] getBytes(SymbolStateList list, int start, int length);
        /// <summary>
        /// Decodes one batch response from the module into symbol states that getSymbolState
        /// appends in batch order.
        /// </summary>
        protected abstract SymbolStateList getSymbolState(byte[] data);
        public ATBarcode(IReader reader)
        {
            TAG = typeof(ATBarcode).Name;
            mReader = reader;
            mModule = null;
            mListeners = new ATBarcodeEventManager();
        }

        /// <summary>
        /// Releases only the listener manager; the module and reader are left untouched.
        /// </summary>
        public void destroy()
        {
            mListeners.destroy();
        }
        /// <summary>
        /// Returns None when no module is assigned, which is also the type assertModule rejects as
        /// NotSupported.
        /// </summary>
        public ModuleBarcodeType getType()
        {
            if (mModule != null)
            {
                return mModule.getType();
            }
            return ModuleBarcodeType.None;
        }

        public void addListener(IATBarcodeEventListener listener)
        {
            mListeners.addListener(listener);
        }

        public void removeListener(IATBarcodeEventListener listener)
        {
            mListeners.removeListener(listener);
        }

        public void clearListener()
        {
            mListeners.clear();
        }

        /// <summary>
        /// Requires a module and a reader in the Stop state, marks the reader as Decoding, then
        /// asks the module to start; returns the reader's last error code instead of throwing.
        /// </summary>
        public ResultCode startDecode()
        {
            try
            {
                assertAction();
            }
            catch (ATException)
            {
                // assertAction has already stored InvalidModule, NotSupported or InOperation on
                // the reader, so that code is what is returned.
                ATLog.e(TAG, "ERROR. startDecode() - Failed to assert action");
                return mReader.getLastError();
            }

            lock (mModule)
            {
                // The action becomes Decoding before the module call, so until the state changes,
                // later assertAction calls fail with InOperation.
                mReader.setAction(ActionState.Decoding);
                mReader.setLastError(mModule.startDecode());
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. startDecode() - Failed to start decode");
                    mReader.checkError();
                    return mReader.getLastError();
                }

                // Clears the reader error only after a successful start, so a failure code stays
                // visible through getLastError.
                mReader.resetError();
                ATLog.i(TAG, LEVEL, "INFO. startDecode()");
                return ResultCode.NoError;
            }
        }

        /// <summary>
        /// Uses assertModule rather than assertAction, so it works while decoding is in progress;
        /// it does not change the reader's action state itself.
        /// </summary>
        public ResultCode stop()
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
                mReader.setLastError(mModule.stopAction());
                if (mReader.getLastError() != ResultCode.NoError)
                {
                    ATLog.e(TAG, "ERROR. stop() - Failed to stop action");
                    mReader.checkError();
                    return mReader.getLastError();
                }

                mReader.resetError();
                ATLog.i(TAG, LEVEL, "INFO. stop()");
                return ResultCode.NoError;
            }
        }

        /// <summary>
        /// Writes the default enabled state of every symbology in MAX_PARAM batches, then resets
        /// the module text encoding to Encoding.Default. It takes no lock and makes no assert
        /// calls. A failing batch is logged and rethrown, leaving earlier batches already applied
        /// and the encoding unchanged.
        /// </summary>
        public void defaultSymbol()
        {
            // The double cast makes the division round up; with an empty name list times is 0 and
            // no command is sent.
            int times = (int)Math.Ceiling((double)mBarcodeNames.Length / MAX_PARAM);
            int end = 0;
            byte[] parameters = null;
            for (int idx = 0; idx < times; ++idx)
            {
                // Clamps the last batch; with 7 names the second pass gives end 7, not 10.
                end = (idx + 1) * MAX_PARAM > mBarcodeNames.Length ? mBarcodeNames.Length : (idx + 1) * MAX_PARAM;
                parameters = getBytes(mBarcodeNames, mDefaultState, idx * MAX_PARAM, end);
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, "ERROR. getSymbolState() - Failed to set symbol state");
                    throw e;
                }
            }
            mModule.Encoding = Encoding.Default;
            ATLog.i(TAG, LEVEL, "INFO. defaultSymbol()");
        }
        /// <summary>
        /// Sends the same enabled flag for every symbology in MAX_PARAM batches; on failure it
        /// stops at that batch and rethrows.
        /// </summary>
        public void enableAllSymbol(bool enabled)
        {
            int times = (int)Math.Ceiling((double)mBarcodeNames.Length / MAX_PARAM);
            int end = 0;
            byte[] parameters = null;
            for (int idx = 0; idx < times; ++idx)
            {
                end = (idx + 1) * MAX_PARAM > mBarcodeNames.Length ? mBarcodeNames.Length : (idx + 1) * MAX_PARAM;
                parameters = getBytes(mBarcodeNames, enabled, idx * MAX_PARAM, end);
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, "ERROR. getSymbolState() - Failed to set symbol state");
                    throw e;
                }
            }
            ATLog.i(TAG, LEVEL, "INFO. enableAllSymbol({0})", enabled);

            //UPC Composite in linked mode is enabled but UPC Composite mode setting is Never
            if (mModule.getType() == ModuleBarcodeType.S1000)
            {
                // Sent only to S1000 modules after all batches succeed; a failure here is logged
                // but not rethrown, so the call still returns normally.
                parameters = null;
                parameters = new byte[] { 0xF0, 0x58, 0x00 };
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException)
                {
                    ATLog.e(TAG, "ERROR. enableAllSymbol() - Failed to set UPC Composite mode(Never Linked)");
                }
            }
        }

        /// <summary>
        /// Reads the enabled state of every symbology batch by batch and concatenates the decoded
        /// results in name order; any module error aborts the whole read and is rethrown.
        /// </summary>
        public SymbolStateList getSymbolState()
        {
            int times = (int)Math.Ceiling((double)mBarcodeNames.Length / MAX_PARAM);
            int end = 0;
            byte[] parameters = null;
            byte[] response = null;
            SymbolStateList list = new SymbolStateList();
            for (int idx = 0; idx < times; ++idx)
            {
                end = (idx + 1) * MAX_PARAM > mBarcodeNames.Length ? mBarcodeNames.Length : (idx + 1) * MAX_PARAM;
                parameters = getBytes(mBarcodeNames, idx * MAX_PARAM, end);
                try
                {
                    response = mModule.getBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, "ERROR. getSymbolState() - Failed to get symbol state");
                    throw e;
                }

                // Each batch response is decoded by the subclass before being appended.
                list.addAll(getSymbolState(response));
            }
            ATLog.i(TAG, LEVEL, "INFO. getSymbolState() - [{0}]", list.getCount());
            return list;
        }

        /// <summary>
        /// Writes the given states in MAX_PARAM batches sized by the list's own count, independent
        /// of mBarcodeNames; an empty list sends nothing.
        /// </summary>
        public void setSymbolState(SymbolStateList list)
        {
            int times = (int)Math.Ceiling((double)list.getCount() / MAX_PARAM);
            int end = 0;
            byte[] parameters = null;
            for (int idx = 0; idx < times; ++idx)
            {
                end = (idx + 1) * MAX_PARAM > list.getCount() ? list.getCount() : (idx + 1) * MAX_PARAM;
                parameters = getBytes(list, idx * MAX_PARAM, end);
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    ATLog.e(TAG, "ERROR. getSymbolState() - Failed to set symbol state");
                    throw e;
                }
            }
            ATLog.i(TAG, LEVEL, "INFO. setSymbolState({0})", list.getCount());
        }

        /// <summary>
        /// assertAction failures propagate as exceptions here, unlike startDecode, which turns them
        /// into return codes. The raw bytes are passed along only so the failure log can dump them.
        /// </summary>
        public byte[] getBarcodeParam(byte[] names)
        {
            assertAction(names);

            lock (mModule)
            {
                byte[] response = null;

                try
                {
                    response = mModule.getBarcodeParam(names);
                }
                catch (ATException e)
                {
                    // Stores the module's error code on the reader and lets checkError react
                    // before the exception is rethrown.
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to get barcode param [{1}]", Dump.dump(names), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}]) - [{1}]", Dump.dump(names), Dump.dump(response));
                return response;
            }
        }

        /// <summary>
        /// Encodes one parameter name, queries the module and parses the reply into a list, then
        /// returns the entry for the requested name.
        /// </summary>
        public ParamValue getBarcodeParam(ParamName name)
        {
            assertAction(null);

            lock (mModule)
            {
                byte[] response = null;
                byte[] param = null;

                ParamValueList list = null;
                try
                {
                    // GetBytes and GetParamList run inside the try, but only ATException is
                    // caught, so other exceptions skip setException and the log.
                    param = ParamHelper.GetBytes(name);
                    response = mModule.getBarcodeParam(param);
                    list = ParamHelper.GetParamList(response);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to get barcode param [{1}]", Dump.dump(param), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();

                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}]) - [{1}]", Dump.dump(param), Dump.dump(response));

                return list[name];
            }
        }

        /// <summary>
        /// Same flow as the single-name overload, but several names travel in one request and the
        /// whole parsed list is returned.
        /// </summary>
        public ParamValueList getBarcodeParam(ParamName[] names)
        {
            assertAction(null);

            lock (mModule)
            {
                byte[] response = null;
                byte[] param = null;

                ParamValueList list = null;
                try
                {
                    param = ParamHelper.GetBytes(names);
                    response = mModule.getBarcodeParam(param);
                    list = ParamHelper.GetParamList(response);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to get barcode param [{1}]", Dump.dump(param), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();

                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}]) - [{1}]", Dump.dump(param), Dump.dump(response));

                return list;
            }
        }

        /// <summary>
        /// spc counterpart of the typed single-parameter read, using the spc ParamHelper for both
        /// request encoding and reply parsing.
        /// </summary>
        public com.draderio.lib.module.barcode.spc.param.ParamValue getBarcodeParam(com.draderio.lib.module.barcode.spc.param.ParamName name)
        {
            assertAction(null);

            lock (mModule)
            {
                byte[] response = null;
                byte[] param = null;

                com.draderio.lib.module.barcode.spc.param.ParamValueList list = null;
                try
                {
                    param = com.draderio.lib.module.barcode.spc.param.ParamHelper.GetBytes(name);
                    response = mModule.getBarcodeParam(param);
                    list = com.draderio.lib.module.barcode.spc.param.ParamHelper.GetParamList(response);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to get barcode param [{1}]", Dump.dump(param), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();

                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}]) - [{1}]", Dump.dump(param), Dump.dump(response));

                return list[name];
            }
        }

        /// <summary>
        /// spc counterpart of the multi-parameter read; one module request covers all names.
        /// </summary>
        public com.draderio.lib.module.barcode.spc.param.ParamValueList getBarcodeParam(com.draderio.lib.module.barcode.spc.param.ParamName[] names)
        {
            assertAction(null);

            lock (mModule)
            {
                byte[] response = null;
                byte[] param = null;

                com.draderio.lib.module.barcode.spc.param.ParamValueList list = null;
                try
                {
                    param = com.draderio.lib.module.barcode.spc.param.ParamHelper.GetBytes(names);
                    response = mModule.getBarcodeParam(param);
                    list = com.draderio.lib.module.barcode.spc.param.ParamHelper.GetParamList(response);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to get barcode param [{1}]", Dump.dump(param), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();

                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}]) - [{1}]", Dump.dump(param), Dump.dump(response));

                return list;
            }
        }

        /// <summary>
        /// Sends caller-built parameter bytes unchanged once the module is valid and the reader is
        /// stopped; module errors are recorded on the reader and rethrown.
        /// </summary>
        public void setBarcodeParam(byte[] parameters)
        {
            assertAction(parameters);

            lock (mModule)
            {
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to set barcode param [{1}]", Dump.dump(parameters), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}])", Dump.dump(parameters));
            }
        }

        public void setBarcodeParam(ParamValue value)
        {
            assertAction(null);

            lock (mModule)
            {
                // Encoding happens outside the try, so an exception from GetBytes skips
                // setException and the error log.
                byte[] parameters = ParamHelper.GetBytes(value);
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to set barcode param [{1}]", Dump.dump(parameters), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}])", Dump.dump(parameters));
            }
        }

        /// <summary>
        /// The whole list is encoded into one command, so all values go in a single module call.
        /// </summary>
        public void setBarcodeParam(ParamValueList values)
        {
            assertAction(null);

            lock (mModule)
            {
                byte[] parameters = values.GetBytes();
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to set barcode param [{1}]", Dump.dump(parameters), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}])", Dump.dump(parameters));
            }
        }

        /// <summary>
        /// spc counterpart of the single-value write.
        /// </summary>
        public void setBarcodeParam(com.draderio.lib.module.barcode.spc.param.ParamValue value)
        {
            assertAction(null);

            lock (mModule)
            {
                byte[] parameters = com.draderio.lib.module.barcode.spc.param.ParamHelper.GetBytes(value);
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to set barcode param [{1}]", Dump.dump(parameters), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}])", Dump.dump(parameters));
            }
        }

        /// <summary>
        /// spc counterpart of the list write, sent as one command.
        /// </summary>
        public void setBarcodeParam(com.draderio.lib.module.barcode.spc.param.ParamValueList values)
        {
            assertAction(null);

            lock (mModule)
            {
                byte[] parameters = values.GetBytes();
                try
                {
                    mModule.setBarcodeParam(parameters);
                }
                catch (ATException e)
                {
                    setException(e);
                    ATLog.e(TAG, "ERROR. getBarcodeParam([{0}]) - Failed to set barcode param [{1}]", Dump.dump(parameters), mReader.getLastError());
                    throw e;
                }

                mReader.resetError();
                ATLog.i(TAG, LEVEL, "INFO. getBarcodeParam([{0}])", Dump.dump(parameters));
            }
        }

        /// <summary>
        /// Text wrapper over getBarcodeParam(byte[]): the request is ASCII-encoded and the reply
        /// decoded as ASCII. A null argument makes GetBytes throw, which becomes InvalidParameter;
        /// non-ASCII characters become '?' without an error.
        /// </summary>
        public String getBarcodeParamString(String names)
        {
            byte[] param = null;
            byte[] response = null;
            try
            {
                param = Encoding.ASCII.GetBytes(names);
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. getBarcodeParamString([{0}]) - Failed to invalid parameter", names);
                throw new ATException(ResultCode.InvalidParameter);
            }
            // Not wrapped, so assert and module exceptions from the byte overload reach the caller
            // unchanged.
            response = getBarcodeParam(param);

            String data = "";
            try
            {
                // A null response makes GetString throw, which is reported as InvalidResponse.
                data = Encoding.ASCII.GetString(response);
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. getBarcodeParamString() - Failed to invalid response data");
                throw new ATException(ResultCode.InvalidResponse);
            }

            ATLog.i(TAG, LEVEL, "INFO. getBarcodeParamString() - [{0}]", data);

            return data;
        }

        /// <summary>
        /// ASCII-encodes the text and sends it through setBarcodeParam(byte[]); a null string
        /// becomes InvalidParameter.
        /// </summary>
        public void setBarcodeParamString(String parameters)
        {
            byte[] bytes = null;
            
            try
            {
                bytes = Encoding.ASCII.GetBytes(parameters);
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. setBarcodeParamString([{0}]) - Failed to invalid parameter", parameters);
                throw new ATException(ResultCode.InvalidParameter);
            }
            setBarcodeParam(bytes);

            ATLog.i(TAG, LEVEL, "INFO. setBarcodeParamString([{0}])", parameters);
        }

        /// <summary>
        /// Reads and writes the module's text encoding directly, with no assert or lock, so a
        /// module must already be assigned.
        /// </summary>
        public Encoding Encoding
        {
            set
            {
                mModule.Encoding = value;
            }
            get
            {
                return mModule.Encoding;
            }
        }

        /// <summary>
        /// Overload without bytes, so the failure log carries no data dump.
        /// </summary>
        protected void assertModule()
        {
            assertModule(null);
        }

        /// <summary>
        /// A missing module fails with InvalidModule first; an assigned module of type None then
        /// fails with NotSupported. Both set the reader error before throwing, and data is used
        /// only to extend the log message.
        /// </summary>
        protected void assertModule(byte[] data)
        {
            if (mModule == null)
            {
                mReader.setLastError(ResultCode.InvalidModule);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to invalid module object{0}", (data == null ? "" : string.Format(" [{0}]", Dump.dump(data))));
                throw new ATException(ResultCode.InvalidModule);
            }

            if (mModule.getType() == ModuleBarcodeType.None)
            {
                mReader.setLastError(ResultCode.NotSupported);
                ATLog.e(TAG, "ERROR. assertModule() - Failed to not supported{0}", (data == null ? "" : string.Format(" [{0}]", Dump.dump(data))));
                throw new ATException(mReader.getLastError());
            }
        }

        protected void assertAction()
        {
            assertAction(null);
        }

        /// <summary>
        /// Adds to assertModule the rule that the reader must be in the Stop state; any other
        /// action, such as Decoding, fails with InOperation.
        /// </summary>
        protected void assertAction(byte[] data)
        {
            assertModule(data);

            if (mReader.getAction() != ActionState.Stop)
            {
                mReader.setLastError(ResultCode.InOperation);
                ATLog.e(TAG, "ERROR. assertAction() - Failed to in operation{0}", (data == null ? "" : string.Format(" [{0}]", Dump.dump(data))));
                throw new ATException(mReader.getLastError());
            }
        }

        /// <summary>
        /// Shared by the parameter methods: copies the exception code to the reader's last error,
        /// then runs the reader's error check.
        /// </summary>
        protected void setException(ATException e)
        {
            mReader.setLastError(e.getCode());
            mReader.checkError();
        }

        /// <summary>
        /// Forwards a device event to the module and silently drops it when no module is assigned.
        /// </summary>
        public void PumpEvent(int eventId, byte[] data)
        {
            if (mModule == null) return;

            mModule.PumpEvent(eventId, data);
        }

        /// <summary>
        /// Convenience overloads that start at index 0 and forward to the abstract range encoders.
        /// </summary>
        protected byte[] getBytes(BarcodeType[] names)
        {
            return getBytes(names, 0, names.Length);
        }

        protected byte[] getBytes(BarcodeType[] names, int length)
        {
            return getBytes(names, 0, length);
        }

        protected byte[] getBytes(SymbolStateList list)
        {
            return getBytes(list, 0, list.getCount());
        }

        protected byte[] getBytes(SymbolStateList list, int length)
        {
            return getBytes(list, 0, length);
        }

        /// <summary>
        /// Joins the names with commas, for example [A,B] gives "A,B"; an empty array gives an
        /// empty string.
        /// </summary>
        protected String getString(BarcodeType[] names)
        {
            StringBuilder builder = new StringBuilder();
            foreach (BarcodeType name in names)
            {
                if (builder.Length > 0) builder.Append(",");

                builder.Append(name.toString());
            }
            return builder.ToString();
        }
    }
}
