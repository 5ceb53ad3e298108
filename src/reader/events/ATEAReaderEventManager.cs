/*
 * Fans reader events out to a registered listener. Each generate* method wraps its arguments in a
 * small private args object and passes it to an async on* stub. That stub runs a bound delegate on
 * a thread-pool task and logs any exception the listener throws instead of rethrowing it.
 * Listeners are kept in mListeners, but delivery goes through five delegate fields that
 * addListener rebinds to the last listener it was given, so only that listener is called. Each
 * generate* returns at once when the list is empty, and because the stubs are async void, the
 * caller never waits for the listener.
 */
using System;
using System.Collections.Generic;

using com.draderio.lib.module.barcode;
using com.draderio.lib.reader.events;
using com.draderio.lib.reader.types;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.reader.events
{
    /// <summary>
	/// ATEAReader Event Manager class
	/// </summary>
    public sealed partial class ATEAReaderEventManager
    {
        private static readonly string TAG = (typeof(ATEAReaderEventManager)).Name;

        private static readonly int EVENT_STATE_CHANGED = 1000;
        private static readonly int EVENT_ACTION_CHANGED = 1001;
        private static readonly int EVENT_OPERATION_MODE_CHANGED = 1002;
        private static readonly int EVENT_BATTERY_STATE = 1003;

        #region Private Members

        /// <summary>
        /// Holds every added listener; its count gates all generation and dispatch, though the
        /// callbacks themselves go through the fn* delegates rather than through this list.
        /// </summary>
        private List<IATEAReaderEventListener> mListeners;

        /// <summary>
        /// Read-only snapshot of one state-change event, built before the hand-off to the thread
        /// pool, so the task reads fixed values.
        /// </summary>
        private sealed class StateChangedEventArgs
        {
            public readonly ATEAReader Reader;
            public readonly ConnectState State;
            public readonly object Params;

            public StateChangedEventArgs(ATEAReader reader, ConnectState state, object parameters)
            {
                Reader = reader;
                State = state;
                Params = parameters;
            }

            /// <summary>
            /// Used in the error log when the listener throws; Params is left out of the text.
            /// </summary>
            public sealed override string ToString()
            {
                return string.Format("[{0}], {1}", Reader, State);
            }
        }

        private sealed class ActionChangedEventArgs
        {
            public readonly ATEAReader Reader;
            public readonly ResultCode Code;
            public readonly ActionState Action;
            public readonly object Params;

            public ActionChangedEventArgs(ATEAReader reader, ResultCode code, ActionState action, object parameters)
            {
                Reader = reader;
                Code = code;
                Action = action;
                Params = parameters;
            }

            public sealed override string ToString()
            {
                return string.Format("[{0}], {1}, {2}", Reader, Code, Action);
            }
        }

        private sealed class OperationModeChangedEventArgs
        {
            public readonly ATEAReader Reader;
            public readonly OperationMode Mode;
            public readonly object Params;

            public OperationModeChangedEventArgs(ATEAReader reader, OperationMode mode, object parameters)
            {
                Reader = reader;
                Mode = mode;
                Params = parameters;
            }

            /// <summary>
            /// Unlike the state and action forms, this prints Params too, and writes NULL when it
            /// is null.
            /// </summary>
            public sealed override string ToString()
            {
                return string.Format("[{0}], {1}, [{2}]", Reader, Mode, Params == null ? "NULL" : Params);
            }
        }

        private sealed class BatteryStateEventArgs
        {
            public readonly ATEAReader Reader;
            public readonly int BatteryState;
            public readonly object Params;

            public BatteryStateEventArgs(ATEAReader reader, int batteryState, object parameters)
            {
                Reader = reader;
                BatteryState = batteryState;
                Params = parameters;
            }

            /// <summary>
            /// Same layout as the mode form: Params appears in brackets, or NULL when absent.
            /// </summary>
            public sealed override string ToString()
            {
                return string.Format("[{0}], {1}, [{2}]", Reader, BatteryState, Params == null ? "NULL" : Params);
            }
        }

        private sealed class KeyEventArgs
        {
            public readonly ATEAReader Reader;
            public readonly byte KeyCode;
            public readonly byte KeyState;

            public KeyEventArgs(ATEAReader reader, byte keyCode, byte keyState)
            {
                Reader = reader;
                KeyCode = keyCode;
                KeyState = keyState;
            }

            public sealed override string ToString()
            {
                // KeyState 0x01 reads as Down and any other value as Up, followed by the raw byte
                // in hex; key 5 with state 1 gives "[reader], 5, Down(0x01)", and with state 0
                // "[reader], 5, Up(0x00)".
                return string.Format("[{0}], {1}, {2}(0x{3:X2})", Reader, KeyCode, (KeyState == 0x01 ? "Down" : "Up"), KeyState);
            }
        }

        #endregion

        public ATEAReaderEventManager()
        {
            // The list starts empty, so every generate* call does nothing until addListener runs.
            mListeners = new List<IATEAReaderEventListener>();
            
            asyncCallbackStateChanged = new AsyncCallback(StateChangedEnd);
            asyncCallbackActionChanged = new AsyncCallback(ActionChangedEnd);
            asyncCallbackOperationModeChanged = new AsyncCallback(OperationModeChangedEnd);
            asyncCallbackBatteryState = new AsyncCallback(BatteryStateEnd);
            asyncCallbackKeyEvent = new AsyncCallback(KeyEventEnd);
        }

        /// <summary>
        /// After this call the listener list is empty, so events raised later, such as the
        /// Disconnected that follows a reader's destroy, reach no listener.
        /// </summary>
        public void destroy()
        {
            if (mListeners == null)
            {
                return;
            }

            if (mListeners != null)
            {
                // Only the list is cleared; the fn* delegates keep their targets, but the empty
                // list stops every generate* call before the delegates are used.
                mListeners.Clear();
            }
        }

        public void addListener(IATEAReaderEventListener listener)
        {
            // These lines overwrite the delegates rather than adding to them: after A and then B
            // are added, both sit in the list, yet only B's methods run for each event.
            fnActionChagned = listener.onReaderActionChanged;
            fnBatteryState = listener.onReaderBatteryState;
            fnOperationModeChanged = listener.onReaderOperationModeChanged;
            fnStateChanged = listener.onReaderStateChanged;
            fnKeyEvent = listener.onKeyEvent;

            // Adding the same listener twice stores it twice, and a later Remove takes out only
            // the first copy.
            mListeners.Add(listener);
        }

        public void removeListener(IATEAReaderEventListener listener)
        {
            // All five delegates are cleared whichever listener is passed, so after any removal no
            // callback runs until addListener is called again, even when other listeners stay in
            // the list.
            fnActionChagned = null;
            fnBatteryState = null;
            fnOperationModeChanged = null;
            fnStateChanged = null;
            fnKeyEvent = null;

            // Remove changes nothing when the listener is not in the list; the delegates above are
            // cleared anyway.
            mListeners.Remove(listener);
        }

        public void clear()
        {
            // Same effect as destroy: the delegates are kept, but the empty list blocks delivery.
            mListeners.Clear();
        }

        #region Frontend Method

        public void generateReaderStateChanged(ATEAReader reader, ConnectState state, object parameters)
        {
            // With no listener, no args object is built and no task is started.
            if (mListeners.Count <= 0)
            {
                return;
            }

            StateChangedEventArgs e = new StateChangedEventArgs(reader, state, parameters);
            onStateChanged(e);
        }
        public void generateReaderActionChanged(ATEAReader reader, ResultCode code, ActionState action, object parameters)
        {
            if (mListeners.Count <= 0)
            {
                return;
            }

            ActionChangedEventArgs e = new ActionChangedEventArgs(reader, code, action, parameters);
            onActionChanged(e);
        }

        public void generateReaderOperationModeChanged(ATEAReader reader, OperationMode mode, object parameters)
        {
            if (mListeners.Count <= 0)
            {
                return;
            }

            // Normal is dropped when the reader has no RFID UHF module, and Barcode when it has no
            // barcode module; TID and KeyEvent always pass, so reader is only queried for those
            // first two modes and must then be non-null.
            if (OperationMode.Normal == mode && reader.getRfidUhf() == null)
            {
                return;
            }

            if (OperationMode.Barcode == mode && reader.getBarcode() == null)
            {
                return;
            }

            OperationModeChangedEventArgs e = new OperationModeChangedEventArgs(reader, mode, parameters);
            onOperationModeChanged(e);
        }

        /// <summary>
        /// batteryState is forwarded as given; no range is checked here.
        /// </summary>
        public void generateReaderBatteryStateEventArgs(ATEAReader reader, int batteryState, object parameters)
        {
            if (mListeners.Count <= 0)
            {
                return;
            }

            BatteryStateEventArgs e = new BatteryStateEventArgs(reader, batteryState, parameters);
            onBatteryState(e);
        }

        /// <summary>
        /// keyState is passed on raw; only KeyEventArgs.ToString interprets 0x01 as Down.
        /// </summary>
        public void generateReaderKeyEvent(ATEAReader reader, byte keyCode, byte keyState)
        {
            if (mListeners.Count <= 0)
            {
                return;
            }

            KeyEventArgs e = new KeyEventArgs(reader, keyCode, keyState);
            onKeyEvent(e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the newest entry, or null when the list is empty: Count 3 gives index 2, while
        /// Count 0 gives -1 and null. The stubs use it only as an emptiness check.
        /// </summary>
        IATEAReaderEventListener getLastListener()
        {
            int index = mListeners.Count - 1;
            if (index < 0)
            {
                return null;
            }

            return mListeners[index];
        }
        #endregion

        #region Stub Method for Event Notify

        /// <summary>
        /// Being async void, this returns control to the generate* caller at the await, before the
        /// listener has run, and leaves no task to wait on. Each event gets its own Task.Run, so
        /// two events raised in a row may reach the listener out of order or at the same time.
        /// </summary>
        private async void onStateChanged(StateChangedEventArgs args)
        {
            // This second emptiness check means nothing is dispatched while the list is empty,
            // even if a delegate is still bound.
            if (getLastListener() == null)
                return;

            try
            {
                if (null != fnStateChanged)
                {
                    await System.Threading.Tasks.Task.Run(() => {
                        // The field is read again when the task runs, so whichever listener is
                        // bound at that moment is the one called.
                        fnStateChanged(args.Reader, args.State, args.Params);
                    });
                }
            }
            catch (Exception)
            {
                // An exception from the listener surfaces at the await and is logged with the args
                // text, then dropped; it never reaches the generate* caller.
                ATLog.e(TAG, "ERROR. onReaderStateChange([{0}])", args);
            }
        }

        private void StateChangedEnd(IAsyncResult ar)
        {
            try
            {
                if (null != fnStateChanged)
                {
                    fnStateChanged.EndInvoke(ar);
                }
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. StateChangedEnd() - {0}", e.Message);
            }
        }

        /// <summary>
        /// Same dispatch pattern as onStateChanged, carrying the result code and action state.
        /// </summary>
        private async void onActionChanged(ActionChangedEventArgs args)
        {
            if (getLastListener() == null)
                return;

            try
            {
                if (null != fnActionChagned)
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        fnActionChagned(args.Reader, args.Code, args.Action, args.Params);
                    });
                }
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. onReaderActionChanged([{0}])", args);
            }
        }

        private void ActionChangedEnd(IAsyncResult ar)
        {
            try
            {
                fnActionChagned.EndInvoke(ar);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. ActionChangedEnd() - {0}", e.Message);
            }
        }

        /// <summary>
        /// Same dispatch pattern, reached only for modes that passed the module checks in
        /// generateReaderOperationModeChanged.
        /// </summary>
        private async void onOperationModeChanged(OperationModeChangedEventArgs args)
        {
            if (getLastListener() == null)
                return;

            try
            {
                if (null != fnOperationModeChanged)
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        fnOperationModeChanged(args.Reader, args.Mode, args.Params);
                    });
                }
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. onOperationModeChanged([{0}])", args);
            }
        }

        private void OperationModeChangedEnd(IAsyncResult ar)
        {
            try
            {
                fnOperationModeChanged.EndInvoke(ar);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. OperationModeChangedEnd() - {0}", e.Message);
            }
        }

        /// <summary>
        /// Key events carry no Params, so the listener gets only the reader, key code and key
        /// state.
        /// </summary>
        private async void onKeyEvent(KeyEventArgs args)
        {
            if (getLastListener() == null)
                return;

            try
            {
                if (null != fnKeyEvent)
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        fnKeyEvent(args.Reader, args.KeyCode, args.KeyState);
                    });
                }
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. onKeyEvent([{0}])", args);
            }
        }

        private void KeyEventEnd(IAsyncResult ar)
        {
            try
            {
                fnKeyEvent.EndInvoke(ar);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. KeyEventEnd() - {0}", e.Message);
            }
        }

        /// <summary>
        /// Same dispatch pattern; the battery value reaches the listener exactly as it was passed
        /// to generate.
        /// </summary>
        private async void onBatteryState(BatteryStateEventArgs args)
        {
            if (getLastListener() == null)
                return;

            try
            {
                if (null != fnBatteryState)
                {
                    await System.Threading.Tasks.Task.Run(() =>
                    {
                        fnBatteryState(args.Reader, args.BatteryState, args.Params);
                    });
                }
            }
            catch (Exception)
            {
                ATLog.e(TAG, "ERROR. onBatteryState([{0}])", args);
            }
        }

        private void BatteryStateEnd(IAsyncResult ar)
        {
            try
            {
                fnBatteryState.EndInvoke(ar);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. BatteryStateEnd() - {0}", e.Message);
            }
        }

        #endregion

        #region Declare Event Handler & Listener

        /// <summary>
        /// These delegate types match the listener interface methods one for one, so addListener
        /// can bind each method group directly.
        /// </summary>
        public delegate void StateChangedHandler(ATEAReader reader, ConnectState state, object objs);
        public delegate void ActionChangedHandler(ATEAReader reader, ResultCode code, ActionState action, object objs);
        public delegate void OperationModeChangedHandler(ATEAReader reader, OperationMode mode, object objs);
        public delegate void BatteryStateHandler(ATEAReader reader, int batteryState, object objs);
        public delegate void KeyEventHandler(ATEAReader reader, byte keyCode, byte keyState);

        /// <summary>
        /// Each field holds a method of the last listener added, or null after removeListener, and
        /// is read at dispatch time inside the thread-pool task.
        /// </summary>
        private ATEAReaderEventManager.StateChangedHandler fnStateChanged;
        private ATEAReaderEventManager.ActionChangedHandler fnActionChagned;
        private ATEAReaderEventManager.OperationModeChangedHandler fnOperationModeChanged;
        private ATEAReaderEventManager.BatteryStateHandler fnBatteryState;
        private ATEAReaderEventManager.KeyEventHandler fnKeyEvent;

        private AsyncCallback asyncCallbackStateChanged;
        private AsyncCallback asyncCallbackActionChanged;
        private AsyncCallback asyncCallbackOperationModeChanged;
        private AsyncCallback asyncCallbackBatteryState;
        private AsyncCallback asyncCallbackKeyEvent;

        #endregion
    }
}
