/*
 * Holds the connection state, device identity and received-byte queue shared by every transport,
 * and declares the abstract connect, listen, disconnect, write, available and read operations that
 * subclasses implement. The convenience read and write overloads forward to the offset-based
 * abstract ones, starting at offset 0. State changes go through setState, which stores the new
 * state and, only when it differs from the old one, hands it to a registered state listener on
 * another thread. Subclasses fill mQueue with incoming bytes and may call checkBufferSize to
 * report when the buffered amount leaves the range set by setBufferControlListener.
 */
using System;
using com.draderio.lib.diagnostics;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util.collections;
using com.draderio.lib.util.diagnotics;
using Timer = System.Timers.Timer;
using com.draderio.lib.util;

namespace com.draderio.lib.transport
{
	public abstract class ATransport
	{
		// ******************************************************************************
		// Constants
		// ******************************************************************************
		protected string TAG;
		/// <summary>
		/// Log level values are taken from ATLog when the type is initialised, for use by
		/// subclasses.
		/// </summary>
		protected static readonly int LEVEL_L4 = ATLog.L4;
		protected static readonly int LEVEL_IO = ATLog.IO;
		protected static readonly int LEVEL_DUMP = ATLog.DUMP;

        // ******************************************************************************
        // Fields
		// ******************************************************************************
	    private IConnectStateEventListener mStateListener;
        private IBufferControlEventListener mBufferListener;

        /// <summary>
        /// Every constructor starts this at Disconnected. setState changes it and notifies the
        /// listener, while writing the field directly skips the notification.
        /// </summary>
        protected ConnectState mState;
        protected ConnectType mConnType;
        protected DeviceType mDevType;
	    protected string mDevName;
	    protected string mMacAddress;
	    protected string mAddress;
	    /// <summary>
	    /// These bounds are inclusive for checkBufferSize: a size equal to either bound fires no
	    /// event.
	    /// </summary>
	    private int mBufMin;
	    private int mBufMax;

        /// <summary>
        /// Holds bytes received but not yet read. Subclasses enqueue into it, and their read and
        /// available methods draw from it.
        /// </summary>
        protected ByteQueue mQueue;

		// ******************************************************************************
		// Constructors
		// ******************************************************************************
		public ATransport()
		{
			// TAG is always the base class name, even in a subclass, because typeof(ATransport) is
			// fixed at compile time.
			TAG = typeof(ATransport).Name;
			
			mStateListener = null;
    	    mBufferListener = null;

			mState = ConnectState.Disconnected;
    	    mConnType = ConnectType.Unknown;
			mDevType = DeviceType.Unknown;
			mDevName = "";
			mMacAddress = "";
			mAddress = "";
			mBufMin = 0;
			mBufMax = 0;

    		mQueue = new ByteQueue();
		}

		/// <summary>
		/// The connect type stays Unknown and the MAC address stays empty, so they must be set
		/// later if needed.
		/// </summary>
		public ATransport(DeviceType type, string name, string address)
		{
			TAG = typeof(ATransport).Name;
			
			mStateListener = null;
			mBufferListener = null;

            mState = ConnectState.Disconnected;
            mConnType = ConnectType.Unknown;
    		mDevType = type;
			mDevName = name;
			mMacAddress = "";
			mAddress = address;
			mBufMin = 0;
			mBufMax = 0;

    		mQueue = new ByteQueue();
		}

		public ATransport(DeviceType type, string name, string mac, string address)
		{
			TAG = typeof(ATransport).Name;
			
			mStateListener = null;
			mBufferListener = null;

            mState = ConnectState.Disconnected;
            mConnType = ConnectType.Unknown;
    		mDevType = type;
			mDevName = name;
			mMacAddress = mac;
			mAddress = address;
			mBufMin = 0;
			mBufMax = 0;

    		mQueue = new ByteQueue();
		}

        // ******************************************************************************
		// Methods
		// ******************************************************************************
        public abstract bool connect();
        public abstract void listen();
        public abstract void disconnect();
        public abstract int write(byte[] data, int offset, int length);
        public abstract int write(byte[] data, int offset, int length, int timeout);
        public abstract int available();
        public abstract int read(byte[] data, int offset, int length);
        public abstract int read(byte[] data, int offset, int length, int timeout);

        /// <summary>
        /// Writes the whole array. A null array throws here, since Length is read before anything
        /// is forwarded.
        /// </summary>
        public int write(byte[] data)
        {
            return write(data, 0, data.Length);
        }

        /// <summary>
        /// The length counts from the start of the array, so write(buf, 5) sends buf[0] through
        /// buf[4].
        /// </summary>
        public int write(byte[] data, int length)
        {
            return write(data, 0, length);
        }

        public int read(byte[] data)
        {
            return read(data, 0, data.Length);
        }

        public int read(byte[] data, int length)
        {
            return read(data, 0, length);
        }

        public void setStateListener(IConnectStateEventListener listener)
        {
            mStateListener = listener;
        }
        
        /// <summary>
        /// The bounds and the listener are stored together. A null listener turns buffer events
        /// off, because checkBufferSize returns at once when none is set.
        /// </summary>
        public void setBufferControlListener(int min, int max, IBufferControlEventListener listener)
        {
			mBufMin = min;
			mBufMax = max;
            mBufferListener = listener;
        }
        
        public ConnectType getConnectType()
		{
			return mConnType;
		}

		public DeviceType getDeviceType()
		{
			return mDevType;
		}

		public void setDeviceType(DeviceType type)
		{
			mDevType = type;
		}

		public string getDeviceName()
		{
			return mDevName;
		}

		public void setDeviceName(string name)
		{
			mDevName = name;
		}

		public string getMacAddress()
		{
			return mMacAddress;
		}

		public void setMacAddress(string mac)
		{
			mMacAddress = mac;
		}

		public string getAddress()
		{
			return mAddress;
		}

		public void setAddress(string address)
		{
			mAddress = address;
		}

		public ConnectState getState()
		{
			return mState;
		}

		public void setState(ConnectState state, object objs)
		{
			// Setting the same state again does nothing and calls no listener, so several error
			// paths each reporting Disconnected produce a single event.
			if (mState == state)
				return;

			mState = state;
			
			if (mStateListener == null)
				return;

		    // State and payload are packed into one array because a WaitCallback takes a single
		    // object argument.
		    object[] paras =
		    {
		        state, objs
		    };

		    IConnectStateEventListener listener = mStateListener;

		    // The listener is called on a pool thread, so the caller never blocks on it. Two quick
		    // changes can reach the listener in either order. The listener is read when the work
		    // item is queued, not when it runs.
		    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback((p) =>
            {
                System.Array arrays = (System.Array)p;

                ConnectState state1 = (ConnectState)arrays.GetValue(0);
                object objs1 = arrays.GetValue(1);

                listener.onStateChanged(state1, objs1);

                return;
            }), paras);
		}

		public void setState(ConnectState state)
		{
			setState(state, null);
		}

		/// <summary>
		/// Runs on the thread started by checkBufferSize, where the flag picks which listener
		/// method fires. The listener is read again here, so clearing it before the thread runs
		/// suppresses the event.
		/// </summary>
		private void checkBufferSizeProc(object obj)
		{
			bool isOverflow = (bool) obj;
			IBufferControlEventListener listener = mBufferListener;

			if (listener == null)
				return;

			if (isOverflow)
				listener.onOverflow();
			else
				listener.onUnderflow();
		}
		
        /// <summary>
        /// A size outside the range starts a new background thread that fires one event. A size
        /// below mBufMin gives onUnderflow and a size above mBufMax gives onOverflow. A size inside
        /// the range fires nothing. With min 100 and max 1000, a size of 50 gives underflow, 1500
        /// gives overflow and 500 gives no event.
        /// </summary>
        protected void checkBufferSize(int size)
		{
            if (mBufferListener == null)
				return;
			
		    System.Threading.Thread thread = new System.Threading.Thread(checkBufferSizeProc);
			thread.IsBackground = true;

		    bool isOverflow = false;

			// Below min is checked first, so if min exceeds max the lower bound wins: with min
			// 100, max 50 and size 70, underflow fires.
			if (size < mBufMin)
				isOverflow = false;
			else if (size > mBufMax)
				isOverflow = true;
			else
				return;
			
			thread.Start(isOverflow);
		}

		public override string ToString()
		{
			// Enum values appear through their ToString, so the output looks like [name], [mac],
			// [address], type, connType, state.
			return string.Format("[{0}], [{1}], [{2}], {3}, {4}, {5}",
								mDevName, mMacAddress, mAddress, mDevType, mConnType, mState);
		}

		public interface IConnectStateEventListener
		{
			void onStateChanged(ConnectState state, object objs);
		}

		public interface IBufferControlEventListener
		{
			void onOverflow();

			void onUnderflow();
		}
	}
}
