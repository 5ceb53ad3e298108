/*
 * Delivers reader events (tag reads, access results and power gain changes) from the code that
 * produces them to one registered listener, without making the producer wait. A producer calls a
 * generate method, which packs the arguments into an event-args object and hands it to the
 * matching private on method. That method starts the handler delegate with BeginInvoke, and the
 * stored AsyncCallback later completes the call through EndInvoke, logging anything the handler
 * threw. addListener binds the three handler fields to the listener's methods, while
 * removeListener and clear set all three back to null. The constructor must run first, because it
 * creates the listener list and the three completion callbacks that dispatch depends on.
 */
using System;
using System.Collections.Generic;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.rfid.uhf.events {
	public class ATRfidUhfEventManager {
		/// <summary>
		/// Used as the log tag for every error entry written below.
		/// </summary>
		private static readonly string TAG = typeof(ATRfidUhfEventManager).Name;

		private static readonly int EVENT_READ_TAG = 4000;
		private static readonly int EVENT_ACCESS_RESULT = 4001;
		private static readonly int EVENT_POWER_GAIN_CHANGED = 4002;

		#region Event Handler

		public delegate void ReadTagEventHandler(ATRfidUhf uhf, string tag, Object parameters);
		/// <summary>
		/// Per instance, like the other two handler fields: each manager instance dispatches
		/// to the listener registered on it.
		/// </summary>
		private ReadTagEventHandler fnReadTag = null;
		/// <summary>
		/// Created once in the constructor and passed to each BeginInvoke, so EndReadTag runs
		/// whenever a read-tag dispatch finishes.
		/// </summary>
		private AsyncCallback asyncCallbackReadTag = null;
		#endregion

		#region Event Args

		/// <summary>
		/// Carries one read event from generateRfidUhfReadTag to onReadTag; its ToString supplies
		/// the text of the error log, where a null Params prints as "NULL".
		/// </summary>
		public class ReadTagEventArgs : EventArgs {
			public readonly ATRfidUhf Uhf;
			public readonly String Tag;
			public readonly Object Params;

			public ReadTagEventArgs(ATRfidUhf uhf, string tag, Object parameters) {
				Uhf = uhf;
				Tag = tag;
				Params = parameters;
			}

			public override string ToString() {
				return String.Format("[{0}], [{1}], [{2}]", Uhf, Tag, (Params == null) ? "NULL" : Params);
			}
		}
		#endregion

		#region Event Handler

		public delegate void AccessResultEventHandler(ATRfidUhf uhf, com.draderio.lib.types.ResultCode code, com.draderio.lib.types.ActionState action, string epc, string data, Object parameters);
		private AccessResultEventHandler fnAccessResult = null;
		private AsyncCallback asyncCallbackAccessResult = null;
		#endregion

		#region Event Args

		/// <summary>
		/// Same role as ReadTagEventArgs, for an access result carrying its code, action, EPC and
		/// data.
		/// </summary>
		class AccessResultEventArgs {
			public readonly ATRfidUhf Uhf;
			public readonly com.draderio.lib.types.ResultCode Code;
			public readonly com.draderio.lib.types.ActionState Action;
			public readonly string Epc;
			public readonly string Data;
			public readonly Object Params;

			public AccessResultEventArgs(ATRfidUhf uhf, com.draderio.lib.types.ResultCode code, com.draderio.lib.types.ActionState action, string epc, string data, Object parameters) {
				Uhf = uhf;
				Code = code;
				Action = action;
				Epc = epc;
				Data = data;
				Params = parameters;
			}

			public override string ToString() {
				return String.Format("[{0}], {1}, {2}, [{3}], [{4}], [{5}]", Uhf, Code, Action, Epc, Data, (Params == null) ? "NULL" : Params);
			}
		}
		#endregion

		#region Event Handler

		public delegate void PowerGainChangedEventHandler(ATRfidUhf uhf, int power, Object parameters);
		private PowerGainChangedEventHandler fnPowerGainChanged = null;
		private AsyncCallback asyncCallbackPowerGainChanged = null;
		#endregion

		#region Event Args

		class PowerGainChangedEventArgs {
			public readonly ATRfidUhf Uhf;
			public readonly int Power;
			public readonly Object Params;

			public PowerGainChangedEventArgs(ATRfidUhf uhf, int power, Object parameters) {
				Uhf = uhf;
				Power = power;
				Params = parameters;
			}


			public override string ToString() {
				return String.Format("[{0}], {1}, [{2}]", Uhf, Power, (Params == null) ? "NULL" : Params);
			}
		}
		#endregion

		/// <summary>
		/// Records the added listeners; dispatch does not read this list and calls the three
		/// handler fields instead.
		/// </summary>
		private List<IATRfidUhfEventListener> mListeners;

		public ATRfidUhfEventManager() {
			mListeners = new List<IATRfidUhfEventListener>();
			asyncCallbackReadTag = new AsyncCallback(EndReadTag);
			asyncCallbackAccessResult = new AsyncCallback(EndAccessResult);
			asyncCallbackPowerGainChanged = new AsyncCallback(EndPowerGainChanged);
		}

		/// <summary>
		/// Leaves the handlers set, so events are still delivered after destroy. Later calls
		/// to clear or removeListener throw because the list is null.
		/// </summary>
		public void destroy() {
			// Returns early on a repeated call, so destroy can run more than once.
			if (mListeners == null) {
				return;
			}

			if (mListeners != null) {
				mListeners.Clear();
				mListeners = null;
			}
		}

		/// <summary>
		/// Replaces the three handlers instead of adding to them, so only the most recent listener
		/// receives events. A null listener throws NullReferenceException when the first method is
		/// bound.
		/// </summary>
		public void addListener(IATRfidUhfEventListener listener) {
			fnReadTag = new ReadTagEventHandler(listener.onRfidUhfReadTag);
			fnAccessResult = new AccessResultEventHandler(listener.onRfidUhfAccessResult);
			fnPowerGainChanged = new PowerGainChangedEventHandler(listener.onRfidUhfPowerGainChanged);
			mListeners.Add(listener);
		}

		/// <summary>
		/// Nulls all three handlers whichever listener is passed, so removing any listener, even
		/// one never added, stops every event; List.Remove does nothing when the listener is
		/// absent.
		/// </summary>
		public void removeListener(IATRfidUhfEventListener listener) {
			fnReadTag = null;
			fnAccessResult = null;
			fnPowerGainChanged = null;
			mListeners.Remove(listener);
		}

		/// <summary>
		/// Unlike destroy, keeps the list allocated, so addListener still works afterwards.
		/// </summary>
		public void clear() {
			fnReadTag = null;
			fnAccessResult = null;
			fnPowerGainChanged = null;
			mListeners.Clear();
		}

		/// <summary>
		/// Returns as soon as the handler is queued; if no handler is set, the event is dropped
		/// without notice.
		/// </summary>
		public void generateRfidUhfReadTag(ATRfidUhf uhf, string tag, Object parameters) {
			ReadTagEventArgs e = new ReadTagEventArgs(uhf, tag, parameters);
			onReadTag(e);
		}

		public void generateRfidUhfAccessResult(ATRfidUhf uhf, com.draderio.lib.types.ResultCode code, com.draderio.lib.types.ActionState action, string epc, string data, Object parameters) {
			AccessResultEventArgs e = new AccessResultEventArgs(uhf, code, action, epc, data, parameters);
			onAccessResult(e);
		}

		public void generateRfidUhfPowerGainChangedEventArgs(ATRfidUhf uhf, int power, Object parameters) {
			PowerGainChangedEventArgs e = new PowerGainChangedEventArgs(uhf, power, parameters);
			onPowerGainChanged(e);
		}

		/// <summary>
		/// With 3 listeners, pos is 2 and the third listener is returned; with an empty list, pos
		/// is -1 and the result is null.
		/// </summary>
		private IATRfidUhfEventListener getLastListener() {
			int pos = mListeners.Count - 1;
			if (pos < 0) {
				return null;
			}

			return mListeners[pos];
		}

		private void onReadTag(ReadTagEventArgs args) {
			try {
				if(fnReadTag != null) {
					// BeginInvoke runs the listener on a thread-pool thread; an exception while
					// starting the call is logged together with the args text and is not rethrown.
					fnReadTag.BeginInvoke(args.Uhf, args.Tag, args.Params, asyncCallbackReadTag, null);
				}
			} catch (Exception e) {
				ATLog.e(TAG, e, "ERROR. onReaderReadTag([{0}])", new object[] { args });
			}
		}

		/// <summary>
		/// EndInvoke rethrows any exception the handler raised; only its message is logged, so the
		/// failure stays inside the callback thread.
		/// </summary>
		private void EndReadTag(IAsyncResult ar) {
			try {
				fnReadTag.EndInvoke(ar);
			} catch (Exception e) {
				ATLog.e(TAG, "ERROR. EndReadTag() - {0}", new object[] { e.Message });
			}
		}

		/// <summary>
		/// Dispatches access results in the same way as onReadTag, passing all six values through.
		/// </summary>
		private void onAccessResult(AccessResultEventArgs args) {
			try {
				if(fnAccessResult != null) {
					fnAccessResult.BeginInvoke(args.Uhf, args.Code, args.Action, args.Epc, args.Data, args.Params, asyncCallbackAccessResult, null);
				}
			} catch (Exception e) {
				ATLog.e(TAG, e, "ERROR. onAccessResult([{0}])", new object[] { args });
			}
		}

		private void EndAccessResult(IAsyncResult ar) {
			try {
				fnAccessResult.EndInvoke(ar);
			} catch (Exception e) {
				ATLog.e(TAG, "ERROR. EndAccessResult() - {0}", new object[] { e.Message });
			}
		}

		/// <summary>
		/// Dispatches power changes in the same way, with the power value passed as given.
		/// </summary>
		private void onPowerGainChanged(PowerGainChangedEventArgs args) {
			try {
				if(fnPowerGainChanged != null) {
					fnPowerGainChanged.BeginInvoke(args.Uhf, args.Power, args.Params, asyncCallbackPowerGainChanged, null);
				}
			} catch (Exception e) {
				ATLog.e(TAG, e, "ERROR. onPowerGainChanged([{0}])", new object[] { args });
			}
		}

		/// <summary>
		/// Completes a power-change dispatch, logging the handler's exception message in the same
		/// way as EndReadTag.
		/// </summary>
		private void EndPowerGainChanged(IAsyncResult ar) {
			try {
				fnPowerGainChanged.EndInvoke(ar);
			} catch (Exception e) {
				ATLog.e(TAG, "ERROR. EndPowerGainChanged() - {0}", new object[] { e.Message });
			}
		}
	}
}
