/*
 * Serial-port transport: connect opens the port named by the address at 115200 baud, 8 data bits,
 * no parity and one stop bit. The DataReceived handler reads incoming bytes into mRecvBuffer and
 * enqueues them into the inherited mQueue, and both read overloads only drain that queue. The link
 * is dropped when a read or write throws IOException, when CD, CTS and DSR all go low, or when a
 * device-node change message arrives and a WMI scan no longer lists the port. MsgWnd hooks the
 * process main window after a successful connect so that these device-change messages reach
 * SetMessage, and disconnect releases that hook.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Management;
using System.Security.Permissions;
using System.Windows.Forms;
using System.IO.Ports;
using com.draderio.lib.types;
using com.draderio.lib.transport.types;
using com.draderio.lib.transport.util;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.transport;

namespace com.draderio.lib.transport
{
    public class ATransportVcp : ATransport
    {
        // Windows message
        private const uint WM_DEVICECHANGE          = 0x219;
        private const uint DBT_DEVTYP_PORT          = 0x3;
        private const uint DBT_DEVICEARRIVAL        = 0x8000;
        private const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;
        /// <summary>
        /// SetMessage compares the wParam of a WM_DEVICECHANGE message against this value to decide
        /// whether to start a port check.
        /// </summary>
        private const uint DBT_DEVNODES_CHANGED     = 0x7;

        // Vendor ID / Product ID
        private const uint ELMO_VENDOR = 0x3EB;
        /// <summary>
        /// GetAvailablePorts keeps a USB entry only when its VID equals either vendor constant and
        /// its PID equals either product constant.
        /// </summary>
        private const uint ELMO_PRODUCT = 0x6119;
        private const uint FTDI_VENDOR = 0x403;
        private const uint FTDI_PRODUCT = 0x6015;

        /// <summary>
        /// Size of mRecvBuffer, so one DataReceived event reads at most 4096 bytes.
        /// </summary>
        private readonly int MAX_BUF_SIZE = 4096;
        /// <summary>
        /// Milliseconds applied to both ReadTimeout and WriteTimeout in connect.
        /// </summary>
        private readonly int IO_TIMEOUT = 3000;
        private readonly int BAUDRATE = 115200;
        /// <summary>
        /// Milliseconds both read overloads sleep when the queue is empty, so polling does not spin
        /// the CPU.
        /// </summary>
        private readonly int DELAY_FOR_READ = 1;

        private SerialPort mPort;
        private SerialDataReceivedEventHandler mSerialDataReceived;
        private SerialPinChangedEventHandler mSerialPinChanged;
        /// <summary>
        /// One buffer reused by every DataReceived event before its bytes are passed to mQueue.
        /// </summary>
        private byte[] mRecvBuffer;
        private MsgWnd mMsgWnd;
        /// <summary>
        /// Main window handle taken at construction; when it is IntPtr.Zero, connect skips hooking
        /// and no device-change checks happen.
        /// </summary>
        private IntPtr mHwnd;
        /// <summary>
        /// Set while DoCheckPort runs, so a check queued during a running one returns at once.
        /// </summary>
        private bool mIsCheckingPort;

        /// <summary>
        /// nQSize holds the last logged queue size and n the current one, so the size is logged
        /// only when it changes.
        /// </summary>
        int nQSize, n;

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        internal class MsgWnd : NativeWindow
        {
            /// <summary>
            /// The transport that receives every message this window sees.
            /// </summary>
            ATransportVcp mParent;

            public MsgWnd(ATransportVcp parent) { mParent = parent; }

            [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
            protected override void WndProc(ref Message m)
            {
                // The transport inspects the message first, then base.WndProc keeps the window's
                // normal handling.
                mParent.SetMessage(m);
                base.WndProc(ref m);
            }
        }

        public ATransportVcp()
            : base()
        {
            TAG = typeof(ATransportVcp).Name;
            mConnType = ConnectType.UART;
            mPort = null;
            mSerialDataReceived = SerialPort_DataReceived;
            mSerialPinChanged = SerialPort_PinChanged;
            mRecvBuffer = new byte[MAX_BUF_SIZE];
            mMsgWnd = new MsgWnd(this);
            mHwnd = GetMainWindowHandle();
            mIsCheckingPort = false;
        }

        public ATransportVcp(DeviceType type, string name, string address)
            : base(type, name, address)
        {
            mConnType = ConnectType.UART;
            mPort = null;
            mSerialDataReceived = SerialPort_DataReceived;
            mSerialPinChanged = SerialPort_PinChanged;
            mRecvBuffer = new byte[MAX_BUF_SIZE];
            mMsgWnd = new MsgWnd(this);
            mHwnd = GetMainWindowHandle();
            mIsCheckingPort = false;
        }

        public override bool connect()
        {
            // State goes to Connecting first; every failure path below resets it to Disconnected
            // and returns false.
            setState(ConnectState.Connecting);

            try
            {
                // The address is used directly as the port name, such as "COM3".
                mPort = new SerialPort(getAddress(), BAUDRATE, Parity.None, 8, StopBits.One);
                mPort.DataReceived += mSerialDataReceived;
                mPort.PinChanged += mSerialPinChanged;
                mPort.ErrorReceived += new SerialErrorReceivedEventHandler(mPort_ErrorReceived);

                // DTR and RTS are asserted; SerialPort_PinChanged later treats CD, CTS and DSR all
                // low as a lost device.
                mPort.DtrEnable = true;
                mPort.RtsEnable = true;
                mPort.ReadTimeout = IO_TIMEOUT; 
                mPort.WriteTimeout = IO_TIMEOUT;

                mPort.Open();
            }
            catch(Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to open serial port({0}) - [{1}]", getAddress(), e.Message);
                if (getState() != ConnectState.Disconnected)
                    setState(ConnectState.Disconnected);
                return false;
            }

            string portName = getAddress();
            ATLog.i(TAG, LEVEL_DUMP, "INFO. Open Serial Port ({0})", portName);

            if (mHwnd != IntPtr.Zero)
            {
                // The handle is assigned only if it is not already assigned, so a repeated connect
                // does not hook the same window twice.
                if (mMsgWnd.Handle != mHwnd)
                {
                    mMsgWnd.AssignHandle(mHwnd);
                }
            }

            setState(ConnectState.Connected);
            return true;
        }

        private IntPtr GetMainWindowHandle()
        {
            // MainWindowHandle is IntPtr.Zero when the process has no visible main window.
            Process currentProcess = Process.GetCurrentProcess();
            if (currentProcess != null)
                return currentProcess.MainWindowHandle;
            else
                return IntPtr.Zero;
         }

        private void mPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
        }

        /// <summary>
        /// A serial link has no listening mode, so this does nothing.
        /// </summary>
        public override void listen()
        {
    
        }

        public override void disconnect()
        {
            if (mPort == null)
                return;

            // For the RFID_PRISMA_UART device name, only the state changes; the port stays open
            // with its handlers attached.
            if (mDevName == DeviceType.RFID_PRISMA_UART.toString())
            {
                setState(ConnectState.Disconnected);
                return;
            }

            try
            {
                // Close, then detach the handlers, drop the port and release the window hook; if
                // any step throws, it is logged and the state still becomes Disconnected.
                mPort.Close();
                mPort.DataReceived -= mSerialDataReceived;
                mPort.PinChanged -= mSerialPinChanged;
                mPort = null;
                mMsgWnd.ReleaseHandle();
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to close serial port({0}) - [{1}]", getAddress(), e.Message);
            }

            setState(ConnectState.Disconnected);
        }

        /// <summary>
        /// Returns length on success and 0 when not connected or on any failure; the write blocks
        /// for up to IO_TIMEOUT.
        /// </summary>
        public override int write(byte[] data, int offset, int length)
        {
            if (getState() != ConnectState.Connected)
                return 0;

            try
            {
                mPort.Write(data, offset, length);
            }
            catch (IOException)
            {
                // IOException is taken as the device being gone, so the whole link is torn down.
                disconnect();
                return 0;
            }
            catch (Exception e)
            {
                ATLog.e(TAG, "ERROR. Failed to write serial port ({0}) - [{1}]", length, e.Message);
                return 0;
            }

            // The hex dump is built only when dump-level logging is on, which avoids the
            // formatting cost.
            if (ATLog.isLogging(LEVEL_DUMP))
                ATLog.i(TAG, "SEND. [{0:d4}] [{1}]", length, Dump.dump(data, offset, length));
            return length;
        }

        /// <summary>
        /// The timeout argument is ignored; the port's WriteTimeout from connect applies instead.
        /// </summary>
        public override int write(byte[] data, int offset, int length, int timeout)
        {
            return write(data, offset, length);
        }

        public override int available()
        {
            // Counts only bytes already queued by SerialPort_DataReceived, not bytes still in the
            // driver.
            return mQueue.getSize();
        }

        /// <summary>
        /// Non-blocking: makes one dequeue attempt, or sleeps DELAY_FOR_READ and returns 0 when
        /// nothing is queued; returns -1 if the queue throws.
        /// </summary>
        public override int read(byte[] data, int offset, int length)
        {
            int nRead = 0;
            try
            {
                if (mQueue.getSize() > 0)
                {
                    nRead = mQueue.dequeue(data, offset + nRead, length - nRead);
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

            return nRead;
        }

        /// <summary>
        /// Keeps dequeuing until length bytes are gathered; the clock runs from the call's start
        /// and is checked only while the queue is empty. Returns -1 on timeout and 0 on an
        /// exception. For example, with length 10 where 6 bytes arrive and then nothing, it returns
        /// -1 after timeout ms, yet those 6 bytes are already written from data[offset].
        /// </summary>
        public override int read(byte[] data, int offset, int length, int timeout)
        {
            int nTotalRead = 0;
            int nRead = 0;
            int nStartTime = Environment.TickCount;
            while (nTotalRead < length)
            {
                nRead = 0;
                try
                {
                    if (mQueue.getSize() > 0)
                    {
                        // Each pass writes after the bytes already read, asking only for the
                        // remainder.
                        nRead = mQueue.dequeue(data, offset + nTotalRead, length - nTotalRead);
                    }
                    else
                    {
                        // TickCount wraps roughly every 49.7 days, and the subtraction is done in
                        // int arithmetic, so the elapsed time stays right across the wrap.
                        if (Environment.TickCount - nStartTime > timeout)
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
                nTotalRead += nRead;
            }

            return nTotalRead;
        }

        /// <summary>
        /// Runs on the thread SerialPort uses for its events, so it shares mQueue with readers on
        /// other threads.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int nRead = 0;
            try
            {
                nRead = mPort.Read(mRecvBuffer, 0, mRecvBuffer.Length);
            }
            catch (IOException)
            {
                // Same rule as write: an IOException while reading disconnects the link.
                disconnect();
                return;
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, "ERROR. Failed to receive data - [{0}]", ex.Message);
                return;
            }

            ATLog.i(TAG, LEVEL_DUMP, "INFO. Read data ({0})", nRead);
            try
            {
                // Only the nRead bytes actually read are enqueued, not the whole buffer.
                mQueue.enqueue(mRecvBuffer, 0, nRead);
                n = mQueue.getQueueSize();
                if (nQSize != n)
                {
                    nQSize = n;
                    ATLog.i(TAG, LEVEL_DUMP, "Transport QueueSize : " + nQSize.ToString());
                }
            }
            catch (Exception exc)
            {
                ATLog.e(TAG, "ERROR. Failed to enqueue data - [{0}]", exc.Message);
            }
        }

        private void SerialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // Logs the state of all three input lines on every pin change.
            ATLog.i(TAG, LEVEL_DUMP, string.Format("!!! CDHolding:{0}, CtsHolding:{1}, DsrHolding:{2} !!!", mPort.CDHolding, mPort.CtsHolding, mPort.DsrHolding));

            // Disconnects only when CD, CTS and DSR are all low, and only if not already
            // Disconnected.
            if (mPort.CDHolding == false && mPort.CtsHolding == false && mPort.DsrHolding == false)
            {
                if (getState() != ConnectState.Disconnected)
                    disconnect();
            }
        }

        /// <summary>
        /// Thread-pool callback started by SetMessage; it disconnects when the connected port name
        /// is absent from a fresh scan.
        /// </summary>
        private void DoCheckPort(object obj)
        {
            if (mIsCheckingPort)
                return;

            mIsCheckingPort = true;

            try
            {
                // Waits 10 ms so the device list can settle before WMI is queried.
                List<string> ports = GetAvailablePorts(10);
                if (ports.Contains(getAddress()) == false)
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
        /// Called on the window's thread for every message; only WM_DEVICECHANGE is examined.
        /// </summary>
        internal void SetMessage(Message m)
        {
            if (m.Msg != WM_DEVICECHANGE)
                return;

            int wParam = 0;
            int lParam = 0;
            try
            {
                // On a 64-bit process ToInt32 throws OverflowException if a value does not fit in
                // an int, and such a message is ignored.
                wParam = m.WParam.ToInt32();
                lParam = m.LParam.ToInt32();
            }
            catch (Exception)
            {
                return;
            }

            if (wParam == DBT_DEVNODES_CHANGED)
            {
                // The WMI scan runs on the thread pool so it does not block the window's message
                // loop.
                System.Threading.ThreadPool.QueueUserWorkItem(DoCheckPort);
            }
        }

        /// <summary>
        /// Returns the COM names of present devices (ConfigManagerErrorCode 0) whose ClassGuid
        /// equals the fixed GUID below and whose IDs pass the filters.
        /// </summary>
        private List<string> GetAvailablePorts(int WaitForRefresh)
        {
            Regex COMnameRegex = new Regex(@"(COM\d+)");
            Regex VIDRegex = new Regex("VID_[0-9a-fA-F]+");
            Regex PIDRegex = new Regex("PID_[0-9a-fA-F]+");

            List<string> ret = new List<string>();

            System.Threading.Thread.Sleep(WaitForRefresh);
            ManagementObjectSearcher s = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0");
            foreach (ManagementObject queryObj in s.Get())
            {
                string name = queryObj[@"Name"] as string;
                string klass = queryObj[@"ClassGuid"] as string;
                string deviceID = queryObj[@"DeviceID"] as string;


                if (klass == null || deviceID == null || name == null)
                {
                    continue;
                }


                if (false == string.Equals(klass, "{4d36e978-e325-11ce-bfc1-08002be10318}", StringComparison.InvariantCulture))
                {
                    continue;
                }


                // The first '&'-separated segment of the device ID carries its bus prefix.
                string[] splitDeviceID = deviceID.Split(new char[] { '&' });
                if (splitDeviceID[0].StartsWith("USB") || splitDeviceID[0].StartsWith("FTDIBUS"))
                {
                    Match vendormatch = VIDRegex.Match(deviceID);
                    Match productmatch = PIDRegex.Match(deviceID);


                    if (!vendormatch.Success || !productmatch.Success)
                    {
                        continue;
                    }

                    uint vendor = 0;
                    uint product = 0;
                    try
                    {
                        // "VID_03EB" splits on '_' into "03EB", which is parsed as hex to 0x3EB;
                        // an unparsable value skips the entry.
                        vendor = UInt32.Parse(vendormatch.Value.Split("_".ToCharArray())[1], System.Globalization.NumberStyles.HexNumber);
                        product = UInt32.Parse(productmatch.Value.Split("_".ToCharArray())[1], System.Globalization.NumberStyles.HexNumber);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (false == ((vendor == ELMO_VENDOR || vendor == FTDI_VENDOR) && (product == ELMO_PRODUCT || product == FTDI_PRODUCT)))
                    {
                        continue;
                    }


                    // Takes the first "COM" plus digits in the friendly name, such as "COM5" from
                    // "USB Serial Device (COM5)".
                    Match match = COMnameRegex.Match(name);
                    string port = "";
                    if (match.Success)
                    {
                        try
                        {
                            port = match.Groups[1].ToString();
                            ret.Add(port);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }

                }
                else if (splitDeviceID.Length > 4)
                {
                    string serialnumber = splitDeviceID[4].Split(new char[] { '_' })[0];

                    Match match = COMnameRegex.Match(name);
                    string port = "";
                    if (match.Success)
                    {
                        port = match.Groups[1].ToString();
                        ret.Add(port);
                    }
                }
            }

            return ret;
        }
    }
}
