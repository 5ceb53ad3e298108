/*
 * Abstract base for a device transport link: it holds the device identity, the connection state
 * and a byte queue, and declares abstract connect, listen, disconnect, read, write and available
 * operations for subclasses to implement. The shorter read and write overloads forward to the
 * abstract offset/length forms. Subclasses report state changes through setState. It notifies the
 * registered state listener on a thread-pool thread, and only when the state actually changes.
 * Subclasses report buffer fill levels through checkBufferSize, which starts a background thread
 * to raise overflow or underflow when the size falls outside the bounds set with
 * setBufferControlListener.
 */
#region Import Directives

using com.draderio.lib.transport.types;
using com.draderio.lib.types;

using System;
using System.Threading;

#endregion

namespace com.draderio.lib.transport
{
    /**
     * <summary>
     * The command class for transport link
     * </summary>
     */
    public abstract class ATransport
    {
        /// <summary>
        /// Every constructor sets this to the base class name, so a subclass's TAG reads
        /// "ATransport" unless the subclass assigns its own.
        /// </summary>
        protected String TAG;

        private IConnectStateEventListener mStateListener;
        private IBufferControlEventListener mBufferListener;

        protected com.draderio.lib.transport.types.ConnectState mState;
        protected com.draderio.lib.transport.types.ConnectType  mConnType;
        protected DeviceType mDevType;
        protected String mDevName;
        protected String mMacAddress;
        protected String mAddress;

        /// <summary>
        /// Inclusive bounds used by checkBufferSize. Both stay 0 until setBufferControlListener is
        /// called, and without a buffer listener they are never checked.
        /// </summary>
        private int mBufMin;
        private int mBufMax;

        /// <summary>
        /// Every constructor creates this empty; this class never reads or writes it itself.
        /// </summary>
        protected com.draderio.lib.util.collections.ByteQueue mQueue;

        protected static readonly int LEVEL_L4 = com.draderio.lib.util.diagnotics.ATLog.L4;
        protected static readonly int LEVEL_IO = com.draderio.lib.util.diagnotics.ATLog.IO;
        protected static readonly int LEVEL_DUMP = com.draderio.lib.util.diagnotics.ATLog.DUMP;

        public ATransport()
        {
            TAG = typeof(ATransport).Name;

            mStateListener = null;
            mBufferListener = null;

            mState      = com.draderio.lib.transport.types.ConnectState.Disconnected;
            mConnType   = com.draderio.lib.transport.types.ConnectType.Unknown;
            mDevType    = DeviceType.UNKNOWN;
            mDevName    = "";
            mMacAddress = "";
            mAddress    = "";

            mBufMin = 0;
            mBufMax = 0;

            mQueue = new com.draderio.lib.util.collections.ByteQueue();
        }
        /// <summary>
        /// Like the default constructor but takes the device identity; the MAC address stays empty.
        /// </summary>
        public ATransport(DeviceType type, String name, String address)
        {
            TAG = typeof(ATransport).Name;

            mStateListener = null;
            mBufferListener = null;

            mState      = com.draderio.lib.transport.types.ConnectState.Disconnected;
            mConnType   = com.draderio.lib.transport.types.ConnectType.Unknown;
            mDevType    = type;
            mDevName    = name;
            mMacAddress = "";
            mAddress    = address;

            mBufMin = 0;
            mBufMax = 0;

            mQueue = new com.draderio.lib.util.collections.ByteQueue();
        }
        public ATransport(DeviceType type, String name, String mac, String address)
        {
            TAG = typeof(ATransport).Name;

            mStateListener = null;
            mBufferListener = null;

            mState      = com.draderio.lib.transport.types.ConnectState.Disconnected;
            mConnType   = com.draderio.lib.transport.types.ConnectType.Unknown;
            mDevType    = type;
            mDevName    = name;
            mMacAddress = mac;
            mAddress    = address;

            mBufMin = 0;
            mBufMax = 0;

            mQueue = new com.draderio.lib.util.collections.ByteQueue();
        }

        public abstract bool connect();
        public abstract void listen();
        public abstract void disconnect();

        /// <summary>
        /// Passes the whole array; a null array throws at data.Length before the subclass is
        /// reached.
        /// </summary>
        public int write(byte[] data)
        {
            return write(data, 0, data.Length);
        }
        public abstract int write(byte[] data, int offset, int length);
        /// <summary>
        /// Writes the first length bytes, starting at offset 0.
        /// </summary>
        public int write(byte[] data, int length)
        {
            return write(data, 0, length);
        }
        public abstract int write(byte[] data, int offset, int length, int timeout);
        
        public abstract int available();
        
        public int read(byte[] data)
        {
            return read(data, 0, data.Length);
        }
        public abstract int read(byte[] data, int offset, int length);
        public int read(byte[] data, int length)
        {
            return read(data, 0, length);
        }
        public abstract int read(byte[] data, int offset, int length, int timeout);

        public void setStateListener(IConnectStateEventListener listener)
        {
            mStateListener = listener;
        }
        /// <summary>
        /// Sizes below min raise onUnderflow and sizes above max raise onOverflow; for min 100 and
        /// max 1000, sizes 100 through 1000 raise nothing. Passing a null listener turns the checks
        /// off.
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
        public String getDeviceName()
        {
            return mDevName;
        }
        public void setDeviceName(String name)
        {
            mDevName = name;
        }
        public String getMacAddress()
        {
            return mMacAddress;
        }
        public void setMacAddress(String mac)
        {
            mMacAddress = mac;
        }
        public String getAddress()
        {
            return mAddress;
        }
        public void setAddress(String address)
        {
            mAddress = address;
        }

        public com.draderio.lib.transport.types.ConnectState getState()
        {
            return mState;
        }
        protected void setState(com.draderio.lib.transport.types.ConnectState state, Object objs)
        {
            // Setting the current state again returns here, so the listener only hears real
            // transitions.
            if (mState == state)
            {
                return;
            }

            // The state is stored even when no listener is registered.
            mState = state;

            // Copied to a local so the queued work item keeps this listener even if
            // setStateListener replaces it later.
            IConnectStateEventListener listener = mStateListener;
            if (listener == null)
            {
                return;
            }

            Object data = new Object[] { state, objs };
            // The listener runs on a thread-pool thread so the caller that changed the state is
            // never blocked by it. Pool items may run out of order, so two quick changes can reach
            // the listener in the reverse order. The listener field is read when the item is queued,
            // not when it runs.
            ThreadPool.QueueUserWorkItem(new WaitCallback((Object param) =>
            {
                Object[] args = (Object[])param;
                com.draderio.lib.transport.types.ConnectState newState = (com.draderio.lib.transport.types.ConnectState)args[0];
                Object newObjs = args[1];
                listener.onStateChanged(newState, newObjs);
            }), data);
        }

        private void checkBufferSizeProc(Object obj)
        {
            // True means the size was above the maximum. The buffer listener field is read here,
            // when the thread runs, not when checkBufferSize was called.
            if ((bool)obj == true)
            {
                mBufferListener.onOverflow();
            }
            else
            {
                mBufferListener.onUnderflow();
            }
        }
        protected void checkBufferSize(int size)
        {
            if (mBufferListener == null)
            {
                return;
            }

            // The thread is created before the range test but only started when the size is out of
            // range. As a background thread it does not keep the process alive. Each out-of-range
            // call starts a new thread, so several events may reach the listener out of order.
            Thread thread = new Thread(new ParameterizedThreadStart(checkBufferSizeProc));
            thread.IsBackground = true;

            bool isOverFlow = false;
            // For min 100 and max 1000, size 50 stays here with isOverFlow false, size 1500 takes
            // the next branch, and size 100 or 1000 returns without an event.
            if (size < mBufMin)
            {
                isOverFlow = false;
            }
            else if (size > mBufMax)
            {
                isOverFlow = true;
            }
            else
            {
                return;
            }

            thread.Start(isOverFlow);
        }

        public override string ToString()
        {
            // With the default constructor this gives "[], [], [], UNKNOWN, Unknown,
            // Disconnected", since enum values format as their member names.
            return String.Format("[{0}], [{1}], [{2}], {3}, {4}, {5}",
                                 mDevName,
                                 mMacAddress,
                                 mAddress,
                                 mDevType,
                                 mConnType,
                                 mState);
        }

        /// <summary>
        /// Implemented by callers of setBufferControlListener; each method is called on its own
        /// background thread.
        /// </summary>
        public interface IBufferControlEventListener
        {
            void onOverflow();
            void onUnderflow();
        }

        /// <summary>
        /// onStateChanged receives the new state and the extra object passed to setState, and it
        /// runs on a thread-pool thread.
        /// </summary>
        public interface IConnectStateEventListener
        {
            void onStateChanged(com.draderio.lib.transport.types.ConnectState state, Object objs);
        }
    }
}
