/*
 * Implements the transport over a Bluetooth serial-port link using the InTheHand Bluetooth
 * sockets, where connect, send and receive are asynchronous. connect parses the stored address,
 * starts BeginConnect and returns at once. EndConnect then starts the first receive and only after
 * that reports Connected. Each completed receive appends its bytes to the shared mQueue and starts
 * the next one, so while connected one receive is outstanding, and read and available look only at
 * that queue. Connect, send and receive failures, and a zero-byte receive, move the state to
 * Disconnected.
 */
using System;
using System.Windows.Forms;
using com.draderio.lib.diagnostics;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace com.draderio.lib.transport
{
	public class ATransportBluetooth : ATransport
	{
		// ******************************************************************************
		// Constants
		// ******************************************************************************
        readonly int MAX_BUF_SIZE = 4096;

        // ******************************************************************************
        // Fields
        // ******************************************************************************
        private BluetoothClient mBluetoothClient;
        /// <summary>
        /// The same buffer is the target of every BeginReceive. Its bytes are copied into mQueue
        /// before the next receive is started.
        /// </summary>
        private byte[] mRecvBuffer;

		// ******************************************************************************
		// Constructors
		// ******************************************************************************
		public ATransportBluetooth()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		public ATransportBluetooth(DeviceType type, string name, string address) : base(type, name, address)
		{
			throw new ATException(ResultCode.NotSupported);
		}
		
		// ******************************************************************************
		// Methods
		// ******************************************************************************
	    public override bool connect()
		{
			// The state moves to Connecting before the attempt. The outcome comes later from
			// EndConnect, or at once from the catch below.
			setState(ConnectState.Connecting, null);

            try
            {
                // BluetoothAddress.Parse throws on a malformed address, which lands in the catch
                // and makes connect return false.
                BluetoothEndPoint endpoint = new BluetoothEndPoint(BluetoothAddress.Parse(getAddress()), BluetoothService.SerialPort);

                mBluetoothClient = new BluetoothClient();
                mBluetoothClient.BeginConnect(endpoint, EndConnect, null);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to open serial port({0}) - [{1}]", getAddress(), e.Message);

                if (getState() != ConnectState.Disconnected)
				    setState(ConnectState.Disconnected, null);
                
                mBluetoothClient = null;
                
                return false;
            }
            
            // True only means the attempt was started. Connected is set later by EndConnect.
            ATLog.i(TAG, "INFO. Connect Bluetooth ({0})", getAddress());

            return true;
		}
		
		/// <summary>
		/// Does nothing for this transport, since connections are made only through connect.
		/// </summary>
		public override void listen()
		{
		}

	    public override void disconnect()
		{
			if (mBluetoothClient == null)
		        return;
		    
			// Connected is read before Close, because Close changes it. Disconnected is reported
			// only if the link was up at that moment.
			bool flagConnected = mBluetoothClient.Connected;
			
			mBluetoothClient.Close();
			mBluetoothClient = null;

            ATLog.i(TAG, "INFO. Disconnect Bluetooth ({0})", getAddress());

            if (flagConnected)
				setState(ConnectState.Disconnected, null);
		}

		public override int write(byte[] data, int offset, int length)
		{

			// Writes are refused with 0 unless the state is Connected.
			if (getState() != ConnectState.Connected)
			    return 0;

            try
            {
                mBluetoothClient.Client.BeginSend(data, offset, length, System.Net.Sockets.SocketFlags.None, EndSend, null);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to write bluetooth ({0}) - [{1}]", length, e.Message);

                return 0;
            }

            ATLog.i(TAG, "INFO. Write data ({0})", length);

            // The full length is returned as soon as the send is queued. A later send failure
            // shows up only as a Disconnected state set by EndSend.
            return length;
		}

        /// <summary>
        /// The timeout is ignored and the call forwards to the untimed write.
        /// </summary>
        public override int write(byte[] data, int offset, int length, int timeout)
        {
            return write(data, offset, length);
        }

        public override int available()
        {
            return mQueue.getSize();
        }

	    /// <summary>
	    /// Makes a single attempt. If the queue holds 10 bytes and length is 30, it returns 10. If
	    /// the queue is empty, it waits 100 ms and returns 0.
	    /// </summary>
	    public override int read(byte[] data, int offset, int length)
		{
			int read = 0;

			try
			{
			    if (mQueue.getSize() > 0)
			    {
			        read = mQueue.dequeue(data, offset + read, length - read);
                }
			    else
                {
                    SysUtil.sleep(100);
                }
			}
			catch (Exception)
            {
                ATLog.e(TAG, "ERROR. read({0}) - Failed to read data", length);

                return -1;
			}
			
			return read;
		}

        /// <summary>
        /// Loops until length bytes are gathered, checking the millisecond timeout only while the
        /// queue is empty, so a steady trickle of bytes keeps it reading past the timeout. With
        /// length 20, 8 bytes queued and then nothing for longer than timeout, it returns -1
        /// although those 8 bytes were already copied into data.
        /// </summary>
        public override int read(byte[] data, int offset, int length, int timeout)
        {
            int total = 0;
			int count = 0;

			// Environment.TickCount counts milliseconds, and subtracting two readings in the
			// default unchecked context gives the right elapsed time even across its wraparound.
			int start = Environment.TickCount;

            while (total < length)
            {
	            try
	            {
                    if (mQueue.getSize() > 0)
                    {
                        count = mQueue.dequeue(data, offset + total, length - total);
                    }
                    else
                    {
                        count = 0;

                        if (Environment.TickCount - start > timeout)
                        {
                            ATLog.e(TAG, "ERROR. read({0}) - Failed to timeout", length);

                            return -1;
                        }

                        SysUtil.sleep(100);
                    }
	            }
	            catch (Exception)
	            {
                    ATLog.e(TAG, "ERROR. read({0}) - Failed to read data", length);

                    return 0;
	            }

	            total += count;
			}
			
			return total;
        }

        /// <summary>
        /// Runs on a callback thread when the connect attempt ends. Connected is reported only
        /// after the first receive is pending, so a Connected transport already has data flowing
        /// into mQueue.
        /// </summary>
        private void EndConnect(IAsyncResult ar)
        {
            try
            {
                mBluetoothClient.EndConnect(ar);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to connect({0}) - [{1}]", getAddress(), e.Message);

                if (getState() != ConnectState.Disconnected)
                    setState(ConnectState.Disconnected, null);

                return;
            }

            if (!ReceiveData())
            {
                if (getState() != ConnectState.Disconnected)
                    setState(ConnectState.Disconnected, null);

                return;
            }

            setState(ConnectState.Connected, null);
        }

        private void EndSend(IAsyncResult ar)
        {
            try
            {
                mBluetoothClient.Client.EndSend(ar);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to write data - [{0}]", e.Message);

                if (getState() != ConnectState.Disconnected)
                    setState(ConnectState.Disconnected, null);
            }
        }

        /// <summary>
        /// Starts one asynchronous receive into mRecvBuffer. It returns false if the receive could
        /// not be started, and the caller then sets Disconnected.
        /// </summary>
        private bool ReceiveData()
        {
            try
            {
                mBluetoothClient.Client.BeginReceive(mRecvBuffer, 0, mRecvBuffer.Length, System.Net.Sockets.SocketFlags.None, EndReceive, null);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to receive data - [{0}]", e.Message);

                return false;
            }

            return true;
        }

        private void EndReceive(IAsyncResult ar)
        {
            int recv = 0;

            try
            {
                recv = mBluetoothClient.Client.EndReceive(ar);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to receive data - [{0}]", e.Message);

                if (getState() != ConnectState.Disconnected)
                    setState(ConnectState.Disconnected, null);

                return;
            }

            ATLog.i(TAG, "INFO. Read data ({0})", recv);

            // A zero-byte receive means the remote side closed the link, so the state goes to
            // Disconnected and no further receive is started.
            if (recv == 0)
            {
                if (getState() != ConnectState.Disconnected)
                    setState(ConnectState.Disconnected, null);

                return;
            }
            
            try
            {
                // If enqueue throws, the method returns without starting another receive and
                // without changing state, so no more data arrives after that.
                mQueue.enqueue(mRecvBuffer, 0, recv);
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to enqueue data - [{0}]", e.Message);

                return;
            }

            // Re-arming the receive here keeps incoming data flowing into the queue for the rest
            // of the connection.
            if (!ReceiveData())
            {
                if (getState() != ConnectState.Disconnected)
                    setState(ConnectState.Disconnected, null);
				
                return;
			}
        }
    }
}
