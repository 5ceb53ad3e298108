/*
 * Delivers reader events to a registered listener on background tasks. Each generate method packs
 * its arguments into a small immutable args object and passes it to a private async void
 * dispatcher. The dispatcher checks the matching handler delegate and, if one is set, runs it
 * through Task.Run, so the generate call does not wait for the listener. addListener,
 * removeListener and clear set or null the three handler fields together, and a list of listeners
 * is kept alongside them. Exceptions thrown by a handler are caught and logged instead of reaching
 * the generate caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.types;

namespace com.draderio.lib.module.rfid.uhf.events
{
	/// <summary>
	/// Routes reader events to one listener. The handler delegates belong to each instance, so the
	/// last addListener call on an instance decides who receives that instance's events.
	/// </summary>
	public sealed class ATRfidUhfEventManager
	{
        /// <summary>
        /// The class name, used as the log tag for every error written here.
        /// </summary>
        private static readonly string TAG = typeof(ATRfidUhfEventManager).Name;

		/// <summary>
		/// Each signature matches the corresponding listener method, so addListener can wrap that
		/// method directly; parameters is passed through unchanged from the generate call.
		/// </summary>
		public delegate void ReadTagEventHandler(ATRfidUhf uhf, string tag, object parameters);
		public delegate void AccessResultEventHandler(ATRfidUhf uhf, ResultCode code, ActionState action, string epc, string data, object parameters);
		public delegate void PowerGainChangedEventHandler(ATRfidUhf uhf, int power, object parameters);

		/// <summary>
		/// Held per instance. Each dispatcher reads its delegate once for the null check and
		/// again inside the task, so a removeListener between the two reads makes the call throw,
		/// and that error is caught and logged.
		/// </summary>
		private ReadTagEventHandler fnReadTag = null;
		private AccessResultEventHandler fnAccessResult = null;
		private PowerGainChangedEventHandler fnPowerGainChanged = null;

		private static readonly int EVENT_READ_TAG = 4000;
		private static readonly int EVENT_ACCESS_RESULT = 4001;
		private static readonly int EVENT_POWER_GAIN_CHANGED = 4002;
        
        private AsyncCallback asyncCallbackReadTag = null;
        private AsyncCallback asyncCallbackAccessResult = null;
        private AsyncCallback asyncCallbackPowerGainChanged = null;

		/// <summary>
		/// Holds each added listener. Dispatch never reads it and goes through the handler
		/// delegates instead.
		/// </summary>
		private List<IATRfidUhfEventListener> mListeners = null;

		/// <summary>
		/// The list is created here and set to null only by destroy; every other member that
		/// touches it assumes it is non-null.
		/// </summary>
		public ATRfidUhfEventManager()
		{
			mListeners = new List<IATRfidUhfEventListener>();
		}

        /// <summary>
        /// After this, removeListener and clear throw NullReferenceException because the list is
        /// null. The handler delegates are left set, so events are still delivered.
        /// </summary>
        public void destroy()
        {
            // Makes a second destroy call a no-op.
            if (mListeners == null)
                return;

            if (mListeners != null)
            {
                mListeners.Clear();
                mListeners = null;
            }
        }

		/// <summary>
		/// Replaces any earlier listener's handlers rather than adding to them. A null listener
		/// throws NullReferenceException when the method group is read.
		/// </summary>
		public void addListener(IATRfidUhfEventListener listener)
		{
            // The handlers are assigned before the list Add, so calling this after destroy still
            // installs them and then throws on the null list.
            fnReadTag = new ReadTagEventHandler(listener.onRfidUhfReadTag);
			fnAccessResult = new AccessResultEventHandler(listener.onRfidUhfAccessResult);
			fnPowerGainChanged = new PowerGainChangedEventHandler(listener.onRfidUhfPowerGainChanged);
			mListeners.Add(listener);
		}

		public void removeListener(IATRfidUhfEventListener listener)
		{
			// Clears all three handlers whatever listener is passed, even one that was never
			// added, so delivery stops for the current listener too.
			fnReadTag = null;
			fnAccessResult = null;
			fnPowerGainChanged = null;

			// List.Remove drops only the first matching entry, so a listener added twice stays
			// listed once.
			mListeners.Remove(listener);
		}

		/// <summary>
		/// Clears the handlers as well, so delivery stops.
		/// </summary>
		public void clear()
		{
			fnReadTag = null;
			fnAccessResult = null;
			fnPowerGainChanged = null;
			mListeners.Clear();
		}

		public void generateRfidUhfReadTag(ATRfidUhf uhf,
                                                        string tag,
                                                        object parameters)
		{
			// The args object fixes the values for the task to read later; because the dispatcher
			// is async void, this method returns without waiting for the listener.
			ReadTagEventArgs e = new ReadTagEventArgs(uhf,
                                                                        tag,
                                                                        parameters);
			onReadTag(e);
		}

		public void generateRfidUhfAccessResult(ATRfidUhf uhf,
                                                                    ResultCode code,
                                                                    ActionState action,
                                                                    string epc,
                                                                    string data,
                                                                    object parameters)
		{
			AccessResultEventArgs e = new AccessResultEventArgs(uhf,
                                                                                    code,
                                                                                    action,
                                                                                    epc,
                                                                                    data,
                                                                                    parameters);
			onAccessResult(e);
		}

		public void generateRfidUhfPowerGainChangedEventArgs(ATRfidUhf uhf,
                                                                                int power,
                                                                                object parameters)
		{
			PowerGainChangedEventArgs e = new PowerGainChangedEventArgs(uhf,
                                                                                        power,
                                                                                        parameters);
			onPowerGainChanged(e);
		}

		private IATRfidUhfEventListener getLastListener()
		{
			// Count - 1 is -1 for an empty list, which returns null; with three listeners, index 2
			// gives the most recently added one.
			int index = mListeners.Count - 1;
			if( index < 0 )
            {
				return null;
            }
			return mListeners[index];
		}

		private async void onReadTag(ReadTagEventArgs args)
		{
			try
			{
				// When no handler is set, the event is dropped silently with no log entry.
				if( fnReadTag != null )
				{
					// Each event gets its own Task.Run, so two reads in quick succession can reach
					// the listener concurrently or out of order; a throw inside the task
					// resurfaces at this await and lands in the catch below.
					await Task.Run(() => { fnReadTag(args.Uhf, args.Tag, args.Params); });
				}
			}
			catch( Exception e )
			{
				// Logs the exception together with args, formatted through its ToString.
				ATLog.e( TAG, e, "ERROR. onReaderReadTag([{0}])", args );
			}
		}

		private void EndReadTag(IAsyncResult ar)
		{
			try
			{
				// Finishes an asynchronous delegate call from its IAsyncResult; any failure,
				// including a null handler field, is logged with only the exception message and is
				// not rethrown.
				fnReadTag.EndInvoke(ar);
			}
			catch( Exception e )
			{
				ATLog.e( TAG, "ERROR. EndReadTag() - {0}", e.Message );
			}
		}

		private async void onAccessResult(AccessResultEventArgs args)
		{
			try
			{
				if( fnAccessResult != null )
				{
					// The listener is called on a thread-pool thread, not on the thread that
					// raised the event.
					await Task.Run(() => {
						fnAccessResult(args.Uhf,
							args.Code,
							args.Action,
							args.Epc,
							args.Data,
							args.Params);
					});
				}
			}
			catch( Exception e )
			{
				ATLog.e( TAG, e, "ERROR. onAccessResult([{0}])", args );
			}
		}

		private void EndAccessResult(IAsyncResult ar)
		{
			try
			{
				fnAccessResult.EndInvoke(ar);
			}
			catch( Exception e )
			{
				ATLog.e( TAG, "ERROR. EndAccessResult() - {0}", e.Message );
			}
		}

		private async void onPowerGainChanged(PowerGainChangedEventArgs args)
		{
			try
			{
				if( fnPowerGainChanged != null )
				{
					// Same pattern as onReadTag: a missing handler drops the event, and a listener
					// exception is logged.
					await Task.Run(() => { fnPowerGainChanged(args.Uhf, args.Power, args.Params); });
				}
			}
			catch( Exception e )
			{
				ATLog.e( TAG, e, "ERROR. onPowerGainChanged([{0}])", args );
			}
		}

		private void EndPowerGainChanged(IAsyncResult ar)
		{
			try
			{
				fnPowerGainChanged.EndInvoke( ar );
			}
			catch( Exception e )
			{
				ATLog.e( TAG, "ERROR. EndPowerGainChanged() - {0}", e.Message );
			}
		}

		/// <summary>
		/// The only args type here that is public and derives from EventArgs; the other two are
		/// private to this class.
		/// </summary>
		public sealed class ReadTagEventArgs : EventArgs
        {
            public readonly ATRfidUhf Uhf;
            public readonly string Tag;
            public readonly object Params;

            public ReadTagEventArgs(ATRfidUhf uhf,
                                                string tag,
                                                object parameters)
            {
                Uhf = uhf;
                Tag = tag;
                Params = parameters;
            }

            public sealed override string ToString()
            {
				// A null Params prints as NULL so log lines show it explicitly, while a null Uhf
				// or Tag prints as empty brackets.
				return string.Format("[{0}], [{1}], [{2}]", Uhf, Tag, (Params == null) ? "NULL" : Params);
			}
        }

        /// <summary>
        /// Immutable bundle of one access result, built by generateRfidUhfAccessResult and read by
        /// the task in onAccessResult.
        /// </summary>
        private sealed class AccessResultEventArgs
        {
			public readonly ATRfidUhf Uhf;
			public readonly ResultCode Code;
			public readonly ActionState Action;
			public readonly string Epc;
			public readonly string Data;
			public readonly object Params;

			public AccessResultEventArgs(ATRfidUhf uhf,
										ResultCode code,
										ActionState action,
										string epc,
										string data,
										object parameters)
            {
				Uhf = uhf;
				Code = code;
				Action = action;
				Epc = epc;
				Data = data;
				Params = parameters;
			}

            public sealed override string ToString()
            {
				// Code and Action are printed without brackets, unlike the other fields.
				return string.Format("[{0}], {1}, {2}, [{3}], [{4}], [{5}]", Uhf, Code, Action, Epc, Data, (Params == null) ? "NULL" : Params);
			}
        }

        /// <summary>
        /// Carries one power change; Power is stored as given, with no range check here.
        /// </summary>
        private sealed class PowerGainChangedEventArgs
        {
			public readonly ATRfidUhf Uhf;
			public readonly int Power;
			public readonly object Params;

			public PowerGainChangedEventArgs(ATRfidUhf uhf,
											int power,
											object parameters)
            {
				Uhf = uhf;
				Power = power;
				Params = parameters;
			}

            public sealed override string ToString()
            {
				return string.Format("[{0}], {1}, [{2}]", Uhf, Power, (Params == null) ? "NULL" : Params);
			}
        }
    }
}
