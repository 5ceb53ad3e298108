/*
 * Abstract base for a UHF RFID module that stores its type, protocol and event listener, and
 * leaves decoding of incoming events to subclasses through PumpEvent.
 */
using com.draderio.lib.protocol;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.rfid.uhf.module
{
	public abstract class ATModuleRfidUhf
	{
		/// <summary>
		/// Callbacks that subclasses raise through mListener; parameters is passed along untyped.
		/// </summary>
		public interface IModuleRfidUhfEventListener
		{
			void onReadTag(string tag, object parameters);
			void onAccessResult(ResultCode code, ActionType action, string epc, string data, object parameters);
			void onPowerGainChanged(int power, object parameters);
		}

		/// <summary>
		/// Uses the base class name, so subclasses share this tag unless they reassign it.
		/// </summary>
		protected string TAG = typeof(ATModuleRfidUhf).Name;
		protected static readonly int LEVEL = ATLog.L3;
		protected static readonly int DEFAULT_TIMEOUT = 3000;

		private ModuleRfidUhfType mType;
		private IProtocol mProtocol;
		protected int mTimeout;

		protected IModuleRfidUhfEventListener mListener;

		public ATModuleRfidUhf(ModuleRfidUhfType type, IProtocol protocol, IModuleRfidUhfEventListener listener)
		{
			mType = type;
			mTimeout = DEFAULT_TIMEOUT;
			mProtocol = protocol;
			mListener = listener;
		}

		public ModuleRfidUhfType getType()
		{
			return mType;
		}

		public IProtocol getProtocol()
		{
			return mProtocol;
		}

		public int getTimeout()
		{
			return mTimeout;
		}

		public void setTimeout(int timeout)
		{
			// No range check: zero or negative values are stored as given.
			mTimeout = timeout;
		}

		/// <summary>
		/// Implementations decode raw data for the given event id and report it via mListener.
		/// </summary>
		public abstract void PumpEvent(int eventId, byte[] data);
	}
}
