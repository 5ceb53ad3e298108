/*
 * Serial-port transport that opens the COM port named by the transport address. Bytes arriving on
 * the port's event thread go into the queue inherited from ATransport, and the read methods poll
 * that queue. connect must succeed first, because write checks for the Connected state and
 * otherwise returns 0. An I/O error on send or receive, or CD, CTS and DSR all dropping at once,
 * calls disconnect, which closes the port and sets the state to Disconnected. DoCheckPort also
 * asks WMI for matching USB serial devices and disconnects when this transport's port is not among
 * them.
 */
using com.draderio.lib.transport.types;
using com.draderio.lib.transport.util;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.InteropServices;



namespace com.draderio.lib.transport
{
    /// <summary>
    /// Holds one SerialPort at a time in mPort, which is null before connect and after a disconnect
    /// whose Close succeeded.
    /// </summary>
    public class ATransportVcp : ATransport
    {
        private const uint WM_DEVICECHANGE = 0x0219;
        private const uint DBT_DEVTYP_PORT = 0x00000003; 
        private const uint DBT_DEVICEARRIVAL = 0x8000; 
        private const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const uint DBT_DEVNODES_CHANGED = 0x0007;

        /// <summary>
        /// GetAvailablePorts accepts USB and FTDIBUS IDs whose vendor ID is either vendor constant
        /// and whose product ID is either product constant; the two checks are independent, so any
        /// of the four vendor/product pairs passes.
        /// </summary>
        private const uint ELMO_VENDOR = 0x03eb;
        private const uint ELMO_PRODUCT = 0x6119;
        private const uint FTDI_VENDOR = 0x0403;
        private const uint FTDI_PRODUCT = 0x6015;

        /// <summary>
        /// Size of the receive buffer; one DataReceived event reads at most this many bytes.
        /// </summary>
        readonly int MAX_BUF_SIZE = 4096;
        /// <summary>
        /// Read and write timeout of the port, in milliseconds.
        /// </summary>
        readonly int IO_TIMEOUT = 3000;
        readonly int BAUDRATE = 115200;
        /// <summary>
        /// Milliseconds slept on each empty poll in both read overloads.
        /// </summary>
        readonly int DELAY_FOR_READ = 1;

        SerialPort mPort = null;
        SerialDataReceivedEventHandler mSerialDataReceived = null;
        SerialPinChangedEventHandler mSerialPinChanged = null;
        /// <summary>
        /// Allocated once and reused by every DataReceived call; only the first size bytes of it
        /// are enqueued each time.
        /// </summary>
        private byte[] mRecvBuffer = null;        
        private IntPtr mHwnd = IntPtr.Zero;

        /// <summary>
        /// Lets a DoCheckPort call return at once while another one is still running its WMI query.
        /// </summary>
        private bool mIsCheckingPort = false;
        /// <summary>
        /// Queue size last logged; compared with nCurQSize so the size is logged only when it
        /// changes.
        /// </summary>
        private int nQSize;
        private int nCurQSize;

        public ATransportVcp() : base()
        {
            TAG = typeof(ATransportVcp).Name;
            mConnType = ConnectType.UART;
            mPort = null;            
            // The handlers are created once and kept in fields, so disconnect can remove the same
            // delegate instances that connect added.
            mSerialDataReceived = new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            mSerialPinChanged = new SerialPinChangedEventHandler(SerialPort_PinChanged);
            mRecvBuffer = new byte[MAX_BUF_SIZE];
            mHwnd = GetMainWindowHandle();

            mIsCheckingPort = false;
        }

        public ATransportVcp(DeviceType type, String name, String address) : base(type, name, address)
        {
            mConnType = ConnectType.UART;
            mPort = null;
            mSerialDataReceived = new SerialDataReceivedEventHandler(SerialPort_DataReceived);
            mSerialPinChanged = new SerialPinChangedEventHandler(SerialPort_PinChanged);
            mRecvBuffer = new byte[MAX_BUF_SIZE];            
            mHwnd = GetMainWindowHandle();

            mIsCheckingPort = false;
        }

        /// <summary>
        /// Builds a new port from getAddress() at 115200 baud, 8 data bits, no parity and one stop
        /// bit, attaches the handlers and opens it. On any exception it logs, returns the state to
        /// Disconnected and returns false; mPort then still refers to the port if its constructor
        /// succeeded.
        /// </summary>
        public override bool connect()
        {
            setState(ConnectState.Connecting);

            try
            {
                mPort = new SerialPort(getAddress(),
                    BAUDRATE, Parity.None, 8, StopBits.One);

                mPort.DataReceived += mSerialDataReceived;
                mPort.PinChanged += mSerialPinChanged;
                mPort.ErrorReceived += mPort_ErrorReceived;

                // DTR and RTS are set before Open so they are asserted once the port opens.
                mPort.DtrEnable = true;
                mPort.RtsEnable = true;

                mPort.ReadTimeout = IO_TIMEOUT;
                mPort.WriteTimeout = IO_TIMEOUT;

                mPort.Open();                
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to open serial port({0}) - [{1}]", getAddress(), e.Message);

                // Skips the state change when the state is already Disconnected.
                if (getState() != ConnectState.Disconnected)
                {
                    setState(ConnectState.Disconnected);
                }

                return false;
            }

            ATLog.i(TAG, ATransport.LEVEL_DUMP, "INFO. Open Serial Port ({0})", getAddress());
            setState(ConnectState.Connected);

            return true;
        }

        /// <summary>
        /// Returns the current process's main window handle, or zero when the process lookup yields
        /// null.
        /// </summary>
        IntPtr GetMainWindowHandle()
        {
            Process process = Process.GetCurrentProcess();

            if (process != null)
            {
                return process.MainWindowHandle;
            }

            return IntPtr.Zero;
        }


        private void mPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
        }

        public override void listen()
        {            
            //NA
        }        

        /// <summary>
        /// Returns without touching the state when no port is held. If Close throws, the error is
        /// logged, mPort stays set and the handlers stay attached, yet the state is still set to
        /// Disconnected.
        /// </summary>
        public override void disconnect()
        {
            if (mPort == null)
            {
                return;
            }

            try
            {
                mPort.Close();

                mPort.DataReceived -= mSerialDataReceived;
                mPort.PinChanged -= mSerialPinChanged;

                mPort = null;
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to close serial port({0}) - [{1}]", getAddress(), e.Message);
            }

            setState(ConnectState.Disconnected);
        }

        

        /// <summary>
        /// Sends synchronously and returns length on success, or 0 when the state is not Connected
        /// or the send fails. An IOException is treated as a lost port and disconnects; any other
        /// exception is only logged.
        /// </summary>
        public override int write(byte[] data, int offset, int length)
        {
            if (getState() != ConnectState.Connected)
            {
                return 0;
            }

            try
            {
                mPort.Write(data, offset, length);
            }
            catch (IOException)
            {
                disconnect();

                return 0;
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to write serial port ({0}) - [{1}]", length, e.Message);

                return 0;
            }

            // Checked first so the hex dump string is built only when that log level is on.
            if (ATLog.isLogging(ATransport.LEVEL_DUMP))
            {
                ATLog.i(TAG, "SEND. [{0:d4}] [{1}]", length, Dump.dump(data, offset, length));
            }

            return length;
        }

        /// <summary>
        /// The timeout argument is not passed on; the port's fixed WriteTimeout applies.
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
        /// Non-blocking read that returns up to length bytes already in the queue. When the queue
        /// is empty it sleeps DELAY_FOR_READ ms and returns 0; on an exception it returns -1. Since
        /// read is still 0 here, offset + read equals offset.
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
                    SysUtil.sleep(DELAY_FOR_READ);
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
        /// Blocking read that loops until exactly length bytes have been copied, appending each
        /// dequeue at offset + read. It returns -1 on timeout and 0 on an exception, even when some
        /// bytes were already copied into data.
        /// </summary>
        public override int read(byte[] data, int offset, int length, int timeout)
        {
            int read = 0;
            int size = 0;

            // Start time in milliseconds. The timeout is checked only while the queue is empty and
            // counts from this call's start, not from the last byte received. For example, with
            // timeout 100, if 40 of 64 requested bytes arrive and nothing follows, the call
            // returns -1 once 100 ms have passed.
            int time = Environment.TickCount;

            while (read < length)
            {
                size = 0;
                try
                {
                    if (mQueue.getSize() > 0)
                    {
                        size = mQueue.dequeue(data, offset + read, length - read);                        
                    }
                    else
                    {
                        if ((Environment.TickCount - time) > timeout)
                        {
                            ATLog.e(TAG, "ERROR. read({0}) - Failed to timeout", length);
                            return -1;
                        }
                        SysUtil.sleep(DELAY_FOR_READ);
                    }
                }
                catch (Exception)
                {
                    ATLog.e(TAG, "ERROR. read({0}) - Failed to read data", length);

                    return 0;
                }
                read += size;
            }

            return read;
        }

        /// <summary>
        /// Runs on the port's event thread. It reads up to MAX_BUF_SIZE bytes and appends them to
        /// mQueue, where the read methods pick them up. An IOException disconnects; any other read
        /// failure is logged and that event's data is dropped.
        /// </summary>
        private void SerialPort_DataReceived(Object sender, SerialDataReceivedEventArgs e)
        {
            int size = 0;

            try
            {
                size = mPort.Read(mRecvBuffer, 0, mRecvBuffer.Length);
            }
            catch (IOException)
            {
                disconnect();
                return;
            }
            catch (Exception err)
            {
                ATLog.e(TAG, "ERROR. Failed to receive data - [{0}]", err.Message);
                return;
            }

            ATLog.i(TAG, ATransport.LEVEL_DUMP, "INFO. Read data ({0})", size);

            try
            {
                // Enqueues only the size bytes returned by Read, not the whole buffer.
                mQueue.enqueue(mRecvBuffer, 0, size);
                nCurQSize = mQueue.getQueueSize();
                if (nQSize != nCurQSize)
                {
                    nQSize = nCurQSize;
                    ATLog.i(TAG, ATransport.LEVEL_DUMP, "Transport QueueSize : " + nQSize.ToString());
                }
            }
            catch (Exception err)
            {
                ATLog.e(TAG, "ERROR. Failed to enqueue data - [{0}]", err.Message);
            }
        }

        /// <summary>
        /// Treats CD, CTS and DSR all being low at the same time as the device going away and
        /// disconnects; if any one line is still high, the link is kept.
        /// </summary>
        private void SerialPort_PinChanged(Object sender, SerialPinChangedEventArgs e)
        {
            ATLog.i(TAG, ATransport.LEVEL_DUMP, String.Format("!!! CDHolding:{0}, CtsHolding:{1}, DsrHolding:{2} !!!", mPort.CDHolding, mPort.CtsHolding, mPort.DsrHolding));

            if (!mPort.CDHolding && !mPort.CtsHolding && !mPort.DsrHolding)
            {
                if (getState() != ConnectState.Disconnected)
                {
                    disconnect();
                }
            }
        }

        /// <summary>
        /// Sleeps 10 ms, lists matching ports and disconnects if this transport's address is not
        /// among them. Any exception is logged, and the flag is cleared in finally so a failed
        /// check does not block later ones.
        /// </summary>
        private void DoCheckPort(Object obj)
        {
            if (mIsCheckingPort)
            {
                return;
            }
            mIsCheckingPort = true;

            try
            {
                if (!GetAvailablePorts(10).Contains(this.getAddress()))
                {
                    disconnect();
                }
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to check serial port - [{0}]", e.Message);
            }
            finally
            {
                mIsCheckingPort = false;
            }
        }

        /// <summary>
        /// Returns COM names of Plug and Play entities reported with ConfigManagerErrorCode 0 in
        /// the device class given by the GUID below, after sleeping WaitForRefresh ms. USB and
        /// FTDIBUS entities are kept only when their VID and PID match the constants. Other
        /// entities in that class are kept when their device ID has more than four '&amp;'
        /// separated parts. The name is the first COM followed by digits in the friendly name, so
        /// an entity without one is left out.
        /// </summary>
        private List<String> GetAvailablePorts(int WaitForRefresh)
        {
            Regex portRegex = new Regex(@"(COM\d+)");
            Regex VidRegex = new Regex(@"VID_[0-9a-fA-F]+");
            Regex PidRegex = new Regex(@"PID_[0-9a-fA-F]+");

            List<String> portOut = new List<String>();

            Thread.Sleep(WaitForRefresh);

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");

            foreach (ManagementObject entity in searcher.Get())
            {
                string friendlyName = entity["Name"] as string;
                string classGuid = entity["ClassGuid"] as string;
                string deviceId = entity["DeviceID"] as string;

                if (classGuid != null && deviceId != null && friendlyName != null
                    && string.Equals(classGuid, "{4d36e978-e325-11ce-bfc1-08002be10318}", StringComparison.InvariantCulture))
                {
                    string[] idArray = deviceId.Split('&');

                    // idArray[0] is the device ID up to its first '&', for example "USB\VID_1A2B"
                    // from "USB\VID_1A2B&PID_...".
                    if (idArray[0].StartsWith("USB") || idArray[0].StartsWith("FTDIBUS"))
                    {
                        Match VidMatch = VidRegex.Match(deviceId);
                        Match PidMatch = PidRegex.Match(deviceId);

                        if (VidMatch.Success && PidMatch.Success)
                        {
                            UInt32 Vid = 0;
                            UInt32 Pid = 0;
                            try
                            {
                                // The part after the underscore is parsed as hex, so "VID_1A2B"
                                // gives 0x1A2B, which is 6699. A parse failure skips this entity.
                                Vid = UInt32.Parse(VidMatch.Value.Split("_".ToCharArray())[1], System.Globalization.NumberStyles.HexNumber);
                                Pid = UInt32.Parse(PidMatch.Value.Split("_".ToCharArray())[1], System.Globalization.NumberStyles.HexNumber);
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                            if ((Vid == ELMO_VENDOR || Vid == FTDI_VENDOR) && (Pid == ELMO_PRODUCT || Pid == FTDI_PRODUCT))
                            {
                                Match matchPort = portRegex.Match(friendlyName);
                                string matchPortStr = "";
                                if (matchPort.Success)
                                {
                                    try
                                    {
                                        matchPortStr = matchPort.Groups[1].ToString();
                                        portOut.Add(matchPortStr);
                                    }
                                    catch (Exception)
                                    {

                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        // Needs at least five '&' separated parts; after that, only the friendly
                        // name decides the port.
                        if (idArray.Length > 4)
                        {
                            String[] PortNum = idArray[4].Split('_');
                            Match matchPort = portRegex.Match(friendlyName);

                            string matchPortStr = "";
                            if (matchPort.Success)
                            {
                                matchPortStr = matchPort.Groups[1].ToString();
                                portOut.Add(matchPortStr);
                            }
                        }
                    }
                }
            }

            return portOut;
        }
    }
}

namespace com.draderio.lib.transport.util
{
    /// <summary>
    /// isRfPrisma returns true only for DeviceType.RFPrisma and false for every other value.
    /// </summary>
    public class DeviceUtil
    {

        public static bool isRfPrisma(DeviceType type)
        {
            bool bIs = false;
            switch (type)
            {
                case DeviceType.RFPrisma:
                    bIs = true;
                    break;
                default:
                    break;
            }
            return bIs;
        }
    }
}
