/*
 * Implements a TCP transport that connects asynchronously, logs in with a text request, and then
 * wraps all traffic in frames that carry a session id. connect() only starts the connection;
 * EndConnect then finishes it on a callback thread, sets socket options, sends the login and
 * parses the HTTP-style reply to get the session bytes, and starts the receive thread. The receive
 * thread finds frames by searching for the session id, pulls out each length-prefixed payload and
 * pushes it into the shared mQueue, which read() and available() drain. A keep-alive timer sends
 * empty frames and closes the connection after too many probes get no frame back. Close either
 * reports Disconnected or arms a one-shot timer for a single reconnect attempt, depending on the
 * error text, m_isReconnect and m_isConnected.
 */
using System;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using com.draderio.lib.util;
using System.Text.RegularExpressions;

namespace com.draderio.lib.transport {
    public class ATransportNetwork : ATransport {

        #region Constants

        private const int HEXDUMP = 5;
        private const String MSG_RESPONSE = "HTTP/1.1";
        private const String NAME_SESSION = "SESSION:";

        /// <summary>
        /// Every frame is laid out as [6-byte session id][2-byte length][payload], so MAX_HEADER is
        /// MAX_SESSION plus MAX_LENGTH.
        /// </summary>
        private const int MAX_SESSION = 6;
        private const int MAX_LENGTH = 2;
        private const int MAX_HEADER = 8;

        /// <summary>
        /// The keep-alive timer ticks every 250 ms but probes only when RECHECK_TIME ms have
        /// passed. RES_TIMEOUT serves two purposes: it is the retry limit, and it is the sleep in
        /// ms while the stream is unreadable.
        /// </summary>
        private const int CHECK_KEEPALIVE_TIME = 250;
        private const int RECHECK_TIME = 1000;
        private const int RES_TIMEOUT = 10;

        /// <summary>
        /// This is the delay of the one-shot timer that Close arms before a reconnect attempt.
        /// </summary>
        private const int RECONNECT_TRY_INTERVAL_TIME = 2000;
        private const int RECV_TIMEOUT = 2000;

        private const int SEND_BUFFER = 4096;
        private const int RECV_BUFFER = 4096;

        private const String DEFAULT_PASSWORD = "1234";

        private readonly int MAX_BUF_SIZE = 4096;
        /// <summary>
        /// Received payload bytes equal to the ASCII separator codes 28–31 are replaced with spaces
        /// before decoding.
        /// </summary>
        private readonly byte[] CONTROLCHARS = new byte[] { 28, 29, 30, 31 };
        #endregion

        #region Constructors

        /// <summary>
        /// Starts with an empty address, port zero and reconnect enabled. Only this constructor
        /// assigns TAG here.
        /// </summary>
        public ATransportNetwork() : base() {
            
            TAG = typeof(ATransportNetwork).Name;
            mConnType = ConnectType.Wifi;
            m_Client = null;
            m_Stream = null;
            m_strAddr = string.Empty;
            m_nPort = 0;
            m_strPassword = DEFAULT_PASSWORD;
            m_Session = null;
            m_RecvThread = null;
            m_timerKeepAlive = null;
            m_nLastTick = 0;
            m_nRetryCount = 0;
            m_isReconnect = true;
            m_isConnected = false;
            m_ReconnectTimer = null;
        }

        /// <summary>
        /// reconnect decides whether a Close caused by an error schedules a new connection attempt.
        /// The default password is used.
        /// </summary>
        public ATransportNetwork(DeviceType type, string name, string address, int port, bool reconnect) : base(type, name, address) {

            mConnType = ConnectType.Wifi;
            m_Client = null;
            m_Stream = null;
            m_strAddr = address;
            m_nPort = port;
            m_strPassword = DEFAULT_PASSWORD;
            m_Session = null;
            m_RecvThread = null;
            m_timerKeepAlive = null;
            m_nLastTick = 0;
            m_nRetryCount = 0;
            m_isReconnect = reconnect;
            m_isConnected = false;
            m_ReconnectTimer = null;
        }

        /// <summary>
        /// Same as the constructor above, except that the caller-supplied password is sent in the
        /// login request.
        /// </summary>
        public ATransportNetwork(DeviceType type, string name, string address, int port, bool reconnect, string password) : base(type, name, address) {

            mConnType = ConnectType.Wifi;
            m_Client = null;
            m_Stream = null;
            m_strAddr = address;
            m_nPort = port;
            m_strPassword = password;
            m_Session = null;
            m_RecvThread = null;
            m_timerKeepAlive = null;
            m_nLastTick = 0;
            m_nRetryCount = 0;
            m_isReconnect = reconnect;
            m_isConnected = false;
            m_ReconnectTimer = null;
        }
        #endregion

        #region methods

        /// <summary>
        /// Returns true as soon as the asynchronous connect has started, not when it is connected.
        /// Authentication and the Connected state come later in EndConnect on another thread. A new
        /// TcpClient is created on each call, so reconnects never reuse the old one.
        /// </summary>
        public override bool connect() {

            try {

                setState(ConnectState.Connecting, null);

                m_Client = new TcpClient();
                m_Client.BeginConnect(m_strAddr, m_nPort, new AsyncCallback(EndConnect), null);

            } catch (Exception) {

                setState(ConnectState.Disconnected, null);
                // The password is masked in every log line.
                ATLog.e(TAG, "ERROR. Connect([{0}], {1}, [{2}]) - Failed to connect device", m_strAddr, m_nPort, "****");
                return false;
            }

            ATLog.i(TAG, LEVEL_L4, "INFO. Connect([{0}], {1}, [{2}])", m_strAddr, m_nPort, "****");
            return true;
        }

        /// <summary>
        /// Clears m_isConnected and passes an empty error, so Close takes the deliberate-shutdown
        /// branch. That branch cancels any pending reconnect timer and reports Disconnected instead
        /// of reconnecting.
        /// </summary>
        public override void disconnect() {

            m_isConnected = false;
            Close(string.Empty);
        }

        /// <summary>
        /// Sends a string as one frame. The keep-alive probe calls this with an empty string, which
        /// produces a header-only 8-byte frame with length 0. A send failure goes to Close with the
        /// exception text, which may lead to a reconnect.
        /// </summary>
        private void Write(String data) {

            byte[] buffer = null;
            byte[] tmp = null;
            byte[] tmplen = null;
            int length = 0;

            if (m_Session == null) {
                ATLog.e(TAG, "ERROR. Write([{0}]) - Failed to invalid session ID");
                return;
            }

            try {

                if (string.IsNullOrEmpty(data)) {
                    length = 0;
                } else {
                    tmp = Encoding.UTF8.GetBytes(data);
                    length = tmp.Length;
                }

                // The length is written as two bytes at offset MAX_SESSION, in the machine byte
                // order used by BitConverter.
                tmplen = BitConverter.GetBytes((UInt16)length);

                // Example: a 5-byte payload gives a 13-byte buffer, with bytes 0–5 holding the
                // session, 6–7 holding the value 5 and 8–12 holding the payload.
                buffer = new byte[length + MAX_HEADER];
                Array.Copy(m_Session, buffer, m_Session.Length);
                Array.Copy(tmplen, 0, buffer, MAX_SESSION, tmplen.Length);
                if (length > 0) {
                    Array.Copy(tmp, 0, buffer, MAX_HEADER, length);
                }

                m_Stream.Write(buffer, 0, buffer.Length);
                if (!string.IsNullOrEmpty(data)) {
                    ATLog.e(TAG, "SEND. [{0}]", data);
                }

            } catch (Exception ex) {
                ATLog.e(TAG, ex, "ERROR. Write([{0}]) - Faield to send data", data);
                Close(ex.Message);
            }
        }

        /// <summary>
        /// Sends data[offset..offset+length) as one frame. Returns 0 if the state is not Connected,
        /// no session exists or the send fails. Otherwise it returns the requested length.
        /// </summary>
        public override int write(byte[] data, int offset, int length) {

            if (getState() != ConnectState.Connected) {
                return 0;
            }

            byte[] buffer = null;
            byte[] tmp = null;
            byte[] tmplen = null;
            int size = 0;

            if (m_Session == null) {
                ATLog.e(TAG, "ERROR. Write([{0}]) - Failed to invalid session ID", Dump.dump(data));
                return 0;
            }

            try {

                tmp = data;
                size = length;

                tmplen = BitConverter.GetBytes((UInt16)size);

                buffer = new byte[size + MAX_HEADER];
                Array.Copy(m_Session, buffer, m_Session.Length);
                Array.Copy(tmplen, 0, buffer, MAX_SESSION, tmplen.Length);
                if (size > 0) {

                    Array.Copy(tmp, offset, buffer, MAX_HEADER, size);
                }

                m_Stream.Write(buffer, 0, buffer.Length);

                if (data != null &&  data.Length > 0) {
                    ATLog.i(TAG, LEVEL_IO, "SEND. [{0}]", Dump.dump(data));
                }

            } catch (Exception ex) {

                ATLog.e(TAG, ex, "ERROR. Write([{0}]) - Faield to send data", Dump.dump(data));
                Close(ex.Message);
                return 0;
            }

            return length;
        }

        /// <summary>
        /// Counts the bytes the receive thread has queued that read has not yet taken.
        /// </summary>
        public override int available() {

            return mQueue.getSize();
        }

        /// <summary>
        /// Makes a single attempt. It dequeues up to length bytes if any are queued; otherwise it
        /// sleeps 100 ms and returns 0. It returns -1 only if the queue throws.
        /// </summary>
        public override int read(byte[] data, int offset, int length) {

            int total = 0;

            try {

                if (mQueue.getSize() > 0) {
                    total = mQueue.dequeue(data, offset + total, length - total);
                } else {
                    SysUtil.sleep(100);
                }

            } catch (Exception) {

                // Error
                ATLog.e(TAG, "ERROR. read({0}) - Failed to read data", length);
                return -1;
            }

            return total;
        }

        /// <summary>
        /// Loops until exactly length bytes are collected. The timeout is checked only while the
        /// queue is empty, so data that keeps arriving can extend the wait. It returns -1 on
        /// timeout, even if some bytes were already copied into data, and 0 if the queue throws.
        /// </summary>
        public override int read(byte[] data, int offset, int length, int timeout) {

            int total = 0;
            int ret = 0;
            int start = Environment.TickCount;

            while (total < length) {

                ret = 0;

                try {

                    if (mQueue.getSize() > 0) {
                        ret = mQueue.dequeue(data, offset + total, length - total);
                    } else {

                        // TickCount is in milliseconds, and the int subtraction stays correct
                        // across its wrap. With timeout 500 this returns after about five or six
                        // empty 100 ms sleeps.
                        if (Environment.TickCount - start > timeout) {

                            // Timeout
                            ATLog.e(TAG, "ERROR. read({0}) - Failed to timeout", length);
                            return -1;
                        }

                        SysUtil.sleep(100);
                    }

                } catch (Exception) {

                    // Error
                    ATLog.e(TAG, "ERROR. read({0}) - Failed to read data", length);
                    return 0;
                }

                total += ret;
            }

            return total;
        }
        #endregion

        #region member variables

        private TcpClient m_Client;
        private NetworkStream m_Stream;
        private String m_strAddr;
        private int m_nPort;
        private String m_strPassword;
        /// <summary>
        /// Holds the session id parsed from the login reply. It starts every outgoing frame and is
        /// the marker the receive thread searches for.
        /// </summary>
        private Byte[] m_Session;
        private Thread m_RecvThread;
        private Timer m_timerKeepAlive;
        /// <summary>
        /// Holds the TickCount of the last keep-alive probe. At 0 the first timer tick probes at
        /// once.
        /// </summary>
        private int m_nLastTick;
        /// <summary>
        /// Counts the probes sent since the last valid frame was received. The receive thread
        /// resets it, and KeepAliveProc closes the connection once it exceeds RES_TIMEOUT.
        /// </summary>
        private int m_nRetryCount;
        private bool m_isReconnect;
        /// <summary>
        /// Set only after login succeeds. It lets an error close schedule a reconnect and lets
        /// GetSession reuse the existing session id.
        /// </summary>
        private bool m_isConnected;
        private Timer m_ReconnectTimer;

        #endregion

        #region Reconnect Methods

        /// <summary>
        /// Disposes and clears the one-shot timer before reconnecting, so a failed attempt can arm
        /// a new timer through Close.
        /// </summary>
        void ReconnectTimerCallback(object state) {

            if (m_ReconnectTimer != null) {

                m_ReconnectTimer.Dispose();
                m_ReconnectTimer = null;
            }

            Reconnect();
            ATLog.i(TAG, LEVEL_L4, "INFO. ReconnectTimerCallback()");
        }

        /// <summary>
        /// connect fails here only if starting the connect throws. Failures that happen later come
        /// back through EndConnect and Close.
        /// </summary>
        private void Reconnect() {

            if (!connect()) {

                ATLog.e(TAG, "ERROR. Reconnect() - Failed to reconnect device");
                return;
            }

            ATLog.i(TAG, LEVEL_L4, "INFO. Reconnect()");
        }
        #endregion

        #region protected Methods

        /// <summary>
        /// Called from the user thread, the connect callback, the receive thread and the keep-alive
        /// timer. It resets the retry count on every call.
        /// </summary>
        private void Close(String error) {

            m_nRetryCount = 0;

            // If an error is given and nothing is open anymore, the call returns early, so
            // repeated error closes after teardown do nothing.
            if (m_Client == null && m_Stream == null && m_RecvThread == null && !string.IsNullOrEmpty(error)) {
                return;
            }

            // The stream is closed before the thread is joined, so a Read blocked in the receive
            // thread fails and lets that thread end.
            if (m_Stream != null) {

                m_Stream.Close();
                m_Stream = null;
            }

            if (m_Client != null) {

                m_Client.Close();
                m_Client = null;
            }

            if (m_RecvThread != null) {

                // The join is skipped when Close runs on the receive thread itself, because
                // waiting for its own end would never return.
                if (m_RecvThread.IsAlive && m_RecvThread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId) {

                    m_RecvThread.Join();
                }

                m_RecvThread = null;
            }

            // An empty error means a deliberate disconnect. An error with reconnect enabled after
            // a successful login schedules a retry and leaves the state as it is. Any other error
            // reports Disconnected.
            if (string.IsNullOrEmpty(error)) {

                if (m_ReconnectTimer != null) {

                    m_ReconnectTimer.Dispose();
                    m_ReconnectTimer = null;
                }

                m_isConnected = false;
                setState(ConnectState.Disconnected, null);

            } else if (m_isReconnect && m_isConnected) {

                // Try re-connect
                if (m_ReconnectTimer == null) {
                    // The timer fires once after 2 s (no period) and is created only if none is
                    // pending, so several errors in a row lead to one attempt.
                    m_ReconnectTimer = new Timer(ReconnectTimerCallback, null, RECONNECT_TRY_INTERVAL_TIME, Timeout.Infinite);    
                }


            } else {

                m_isConnected = false;
                setState(ConnectState.Disconnected, null);
            }

            ATLog.i(TAG, LEVEL_L4, "INFO. Close([{0}])", error);
        }

        /// <summary>
        /// Builds the login text: the request line, a SESSION line with the hex session and the MAC
        /// without colons, then the PASSWORD line. Example: session 0A1B2C3D4E5F and MAC
        /// 00:11:22:33:44:55 give "SESSION:0A1B2C3D4E5F/001122334455".
        /// </summary>
        private bool SendReqAuth() {

            // The MAC is looked up by matching the socket's local IP against the local adapters,
            // and becomes empty if no adapter matches.
            String strMAC = GetMacAddress(((IPEndPoint)m_Client.Client.LocalEndPoint).Address.ToString()).Replace(":", "");
            String strSession = GetSession();
            String strMsg = string.Format("LOGIN *HTTP/1.1\r\nSESSION:{0}/{1}\r\nPASSWORD:{2}\r\n", strSession, strMAC, m_strPassword);
            byte[] buffer = null;

            if (!m_Stream.CanWrite) {

                ATLog.e(TAG, "ERROR. SendReqAuth() - Failed to can not send request auth");
                Close("Failed to can not send request auth");
                return false;
            }

            buffer = Encoding.UTF8.GetBytes(strMsg);

            try {
                
                m_Stream.Write(buffer, 0, buffer.Length);

            } catch (Exception ex) {

                ATLog.e(TAG, "ERROR. SendReqAuth() - Failed to send request auth");
                Close(ex.Message);
                return false;
            }

            ATLog.i(TAG, LEVEL_L4, "INFO. SendReqAuth()\r\n{0}", string.Format("LOGIN *HTTP/1.1\r\nSESSION:{0}/{1}\r\nPASSWORD:****\r\n", strSession, strMAC));

            return true;
        }

        /// <summary>
        /// Treats a single Read of up to 1024 bytes as the whole reply. On success it stores the
        /// session bytes, starts the receive thread and moves the state to Connected.
        /// </summary>
        private bool RecvResAuth() {

            String strMsg = string.Empty;
            // The session is cleared first, so every failure path leaves no stale id behind.
            m_Session = null;

            if (!m_Stream.CanRead) {

                ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to can not read response auth");
                Close("Failed to can not read response auth");
                return false;
            }

            try {

                byte[] buffer = new byte[1024];
                int length = m_Stream.Read(buffer, 0, buffer.Length);
                if (length <= 0) {

                    ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to not reponse auth");
                    Close("Failed to not reponse auth");
                    return false;
                }

                strMsg = Encoding.UTF8.GetString(buffer, 0, length);

            } catch (Exception ex) {

                if (m_Client != null && m_Client.Client.Connected) {

                    ATLog.e(TAG, ex, "ERROR. RecvResAuth() - Failed to disconnect session");
                    Close("Failed to disconnect session");
                } else {
                    ATLog.i(TAG, LEVEL_L4, "INFO. RecvResAuth() - Disconnected");
                    Close(ex.Message);
                }

                return false;
            }

            string[] res = res = Regex.Split(strMsg, "\r\n");
            int code = 0;
            string tmp;
            string msg;
            string session;
            int pos;

            if (res.Length == 0) {

                ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to invalid response auth");
                Close("Failed to invalid response auth");
                return false;
            }

            if (!res[0].StartsWith(MSG_RESPONSE)) { // HTTP/1.1

                ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to invalid response auth format");
                Close("Failed to invalid response auth format");
                return false;
            }

            code = 0;
            pos = -1;
            msg = string.Empty;
            // Example: "HTTP/1.1 200 OK" becomes "200 OK", so pos is 3, code is 200 and msg is
            // "OK".
            tmp = GetValue(res[0], " ");

            try {

                // A status line with no text after the code, such as "HTTP/1.1 200", fails here.
                if ((pos = tmp.IndexOf(" ")) < 0) { // Split position

                    ATLog.e(TAG, "ERROR. RecvResAuth() - Fialed to not found response code to auth");
                    Close("Fialed to not found response code to auth");
                    return false;
                }

                // A code that is not numeric throws here and is handled as a parse failure below.
                code = int.Parse(tmp.Substring(0, pos));
                msg = tmp.Substring(pos + 1);

                if (code != 200) {

                    ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to invalid response auth [{0}, {1}]", code, msg);
                    Close(msg);
                    return false;
                }

            } catch (Exception ex) {

                ATLog.e(TAG, ex, "ERROR. RecvResAuth() - Failed to parse response auth");
                Close("Failed to parse response auth");
                return false;
            }

            session = string.Empty;
            // Only the first SESSION: line counts. For example, "SESSION:0A1B2C3D4E5F" yields the
            // hex text after the colon.
            for (int i = 1; i < res.Length; i++) {

                if (res[i].StartsWith(NAME_SESSION)) {

                    session = GetValue(res[i], ":");
                    break;
                }
            }

            if (session == string.Empty) {

                ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to invalid response auth info [{0}, {1}]", code, msg);
                Close("Failed to not found session");
                return false;
            }

            try{

                // ToArray pads odd-length hex with a trailing 0 and returns null instead of
                // throwing on invalid digits.
                m_Session = HexUtil.ToArray(session);
            }catch(Exception ex) {

                ATLog.e(TAG, ex, "ERROR. RecvResAuth() - Failed to invalid response auth session [{0}, {1}]", code, msg);
                Close("Failed to not found session");
                return false;
            }

            Thread.Sleep(100);

            // The receive thread is started before the state becomes Connected, and write()
            // refuses to send until then.
            m_RecvThread = new Thread(RecvThreadProc);
            m_RecvThread.Start();
            setState(ConnectState.Connected, null);

            ATLog.i(TAG, LEVEL_L4, "INFO. RecvResAuth()\r\n{0}", strMsg);

            return true;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Reuses the current session as 12 hex digits only when logged in with a 6-byte session.
        /// Otherwise it makes 6 random bytes. An error close that schedules a reconnect keeps both
        /// m_isConnected and m_Session, so the reconnect login sends the previous session id.
        /// </summary>
        private String GetSession() {

            String strSession = string.Empty;
            StringBuilder buffer = new StringBuilder();

            if (m_isConnected && m_Session != null && m_Session.Length == MAX_SESSION) {

                foreach (byte tmp in m_Session) {

                    buffer.AppendFormat("{0:X02}", tmp);
                }
            
            } else {

                byte[] random = new byte[MAX_SESSION];
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
                    rng.GetBytes(random);
                }

                foreach (byte tmp in random) {

                    buffer.AppendFormat("{0:X02}", tmp);
                }
            }

            strSession = buffer.ToString();

            ATLog.i(TAG, LEVEL_L4, "INFO. GetSession() - [{0}]", strSession);

            return strSession;
        }

        /// <summary>
        /// Returns the trimmed text after the first occurrence of token, or "" if the token is
        /// absent. Example: GetValue("SESSION: AB", ":") gives "AB".
        /// </summary>
        private String GetValue(String msg, String token) {

            String strValue = string.Empty;
            int pos = msg.IndexOf(token);

            if (pos < 0) {
                ATLog.e(TAG, "ERROR. GetValue([{0}], [{1}]) - Failed to not found token", msg, token);
                return "";
            }

            strValue = msg.Substring(pos + token.Length).Trim();

            ATLog.i(TAG, LEVEL_L4, "INFO. GetValue([{0}], [{1}]) - [{2}]", msg, token, strValue);

            return strValue;
        }

        /// <summary>
        /// Runs as the BeginConnect callback. It sets socket options, opens the stream, then sends
        /// the login and reads the reply, in that order. m_isConnected becomes true only after both
        /// steps succeed.
        /// </summary>
        private void EndConnect(IAsyncResult ar) {

            try {

                m_Client.EndConnect(ar);

            } catch (Exception) {

                ATLog.e(TAG, "ERROR. EndConnect() - Failed to connect device");
                Close("Failed to connect device");
                return;
            }

            try {

                // Turns on TCP keep-alive, uses 4 KB buffers and disables Nagle so that small
                // frames and probes go out immediately.
                m_Client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);

                m_Client.ReceiveBufferSize = RECV_BUFFER;
                m_Client.SendBufferSize = SEND_BUFFER;

                m_Client.Client.NoDelay = true;

            } catch (Exception ex) {

                ATLog.e(TAG, ex, "ERROR. EndConnect() - Failed to set socket option");
                Close(ex.Message);
                return;
            }

            m_Stream = m_Client.GetStream();

            if (!SendReqAuth()) {

                ATLog.e(TAG, "ERROR. EndConnect() - Failed to send request auth");

                return;
            }

            if (!RecvResAuth()) {

                ATLog.e(TAG, "ERROR. EndConnect() - Failed to receive response auth");

                return;
            }
            m_isConnected = true;
            ATLog.i(TAG, LEVEL_L4, "INFO. EndConnect()");
        }

        /// <summary>
        /// Queries the IP-enabled network adapters through WMI (System.Management) for one that
        /// carries addr. It returns an empty string if none matches or the query throws.
        /// </summary>
        private String GetMacAddress(String addr) {

            String strAddr = string.Empty;

            try
            {
                ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled='TRUE'");
                ManagementObjectCollection queryCollection = query.Get();
                foreach (ManagementObject mo in queryCollection)
                {
                    foreach (string iPAddress in (string[])mo["IPAddress"])
                    {
                        if (iPAddress == addr && mo["MACAddress"] != null) {

                            strAddr = mo["MACAddress"].ToString();
                            ATLog.e(TAG, "INFO. GetMacAddress([{0}]) - [{1}]", addr, strAddr);
                            break;
                        } else if (!string.IsNullOrEmpty(strAddr)) {

                            break;
                        }
                    }
                }
            } catch (Exception) {

                ATLog.e(TAG, "INFO. GetMacAddress([{0}]) - Failed to get MAC address", addr);
                return string.Empty;
            }

            return strAddr;
        }

        /// <summary>
        /// nCurrent counts the unparsed bytes held from index 0 of buffer. nBegin is the parse
        /// cursor within one pass, and nTotal is the byte count right after the Read.
        /// </summary>
        private void RecvThreadProc() {

            String strMsg = string.Empty;
            byte[] buffer = new byte[MAX_BUF_SIZE];
            int nCurrent = 0;
            int nRead;
            int nSpace;

            int nHeader = -1;
            int nLength = 0;
            int nBegin = 0;
            int nTotal;

            ATLog.i(TAG, LEVEL_L4, "+++ INFO. RecvThreadProc()");

            // The keep-alive timer is created by this thread and disposed when it ends, so probes
            // run only while receiving.
            m_timerKeepAlive = new Timer(KeepAliveProc, null, CHECK_KEEPALIVE_TIME, CHECK_KEEPALIVE_TIME);

            while (true) {
       
                try {

                    if (!m_Stream.CanRead) {

                        ATLog.e(TAG, "@@@@ DEBUG. Not can read data");
                        Thread.Sleep(RES_TIMEOUT);
                        continue;
                    }

                    // New bytes are appended after any partial frame. If 4096 bytes are held
                    // without a complete frame, nSpace is 0, Read returns 0 and the connection is
                    // closed.
                    nSpace = buffer.Length - nCurrent;

                    // A Read of zero bytes means the peer closed the connection. This closes with
                    // an error, so a reconnect may follow.
                    if ((nRead = m_Stream.Read(buffer, nCurrent, nSpace)) <= 0) {

                        ATLog.e(TAG, "ERROR. RecvThreadProc() - Received bytes [{0}]", nRead);
                        Close("Disconnect connection");
                        break;
                    }

                    nCurrent += nRead;
                    nBegin = 0;
                    nTotal = nCurrent;

                    while (nCurrent >= MAX_HEADER) {

                        // Bytes before the next session id are skipped. If no id is found, the
                        // loop waits for more data.
                        if ((nHeader = HexUtil.Find(buffer, nBegin, m_Session)) < 0) {

                            ATLog.e(TAG, "@@@@ DEBUG. Not found session id [{0}, [{1}]]", nBegin, Dump.dump(m_Session));
                            break;
                        }

                        int tmp;
                        tmp = (int)BitConverter.ToUInt16(buffer, nHeader + m_Session.Length);

                        nLength = tmp;
                        // An incomplete frame stays in the buffer for the next Read.
                        if (tmp + MAX_HEADER > nCurrent) {

                            ATLog.e(TAG, "@@@@ DEBUG. Invalid packet length [{0}, {1}]", nLength, nCurrent);
                            break;
                        }

                        // Any valid frame, including an empty one, counts as a keep-alive reply.
                        m_nRetryCount = 0;

                        // Header-only frames carry no payload and are skipped.
                        if (nLength <= 0) {

                            nBegin = nHeader + MAX_HEADER;
                            nCurrent = nTotal - nBegin;
                            continue;
                        }

                        // Replaces the separator bytes with spaces in place, then decodes the
                        // payload as UTF-8. The re-encoded bytes go to the queue, so invalid UTF-8
                        // arrives there as replacement characters.
                        strMsg = Encoding.UTF8.GetString(HexUtil.ReplaceAll(buffer, nHeader + MAX_HEADER, nLength, CONTROLCHARS, (byte) ' '), nHeader + MAX_HEADER, nLength);

                        // Example: nTotal 20 with a 5-byte frame at header 0 gives nBegin 13 and
                        // nCurrent 7. Since 7 is less than MAX_HEADER, the inner loop stops.
                        nBegin = nHeader + MAX_HEADER + nLength;

                        nCurrent = nTotal - nBegin;

                        ATLog.i(TAG, LEVEL_DUMP, "@@@@ DEBUG. RECV. [{0}, {1}, {2}, {3}, {4}, {5}]", nCurrent, nTotal, nBegin, nHeader, MAX_HEADER, nLength);
                        ATLog.i(TAG, LEVEL_DUMP, "RECV. [{0}]", GetDebug(strMsg));

                        byte[] tmp2 = Encoding.UTF8.GetBytes(strMsg);

                        // Start of message Listener
                        try {
                            mQueue.enqueue(tmp2, 0, tmp2.Length);
                        } catch (Exception ex) {

                            ATLog.e(TAG, "ERROR. Failed to enqueue data - [{0}]", ex.Message);
                            return;
                        }

                        //End of message Listener
                    }

                    // Moves the leftover partial bytes to index 0 and zeroes the bytes after them.
                    // In the example, 7 bytes move from index 13 and indices 7–19 are cleared.
                    if (nBegin > 0) {

                        Array.Copy(buffer, nBegin, buffer, 0, nCurrent);
                        Array.Clear(buffer, nCurrent, nTotal - nCurrent);
                    }

                } catch (Exception ex) {

                    ATLog.e(TAG, "ERROR. RecvThradProc() - Failed to receive data");

                    if (m_Client != null && m_Client.Client.Connected) {

                        ATLog.e(TAG, ex, "ERROR. RecvThreadProc() - Failed to receive data");
                    }

                    Close(ex.Message);

                    break;
                }
            }

            if (m_timerKeepAlive != null) {

                ManualResetEvent quit = new ManualResetEvent(false);
                m_timerKeepAlive.Dispose(quit);
                m_timerKeepAlive = null;
                quit.Close();
            }

            ATLog.i(TAG, LEVEL_L4, "--- INFO. RecvThreadProc()");
        }

        #endregion

        #region Timeout holder
        /// <summary>
        /// Runs every 250 ms on a timer thread but probes at most once per second. Every frame
        /// received resets the count, so the connection closes after eleven probes with no frame in
        /// between, about eleven seconds.
        /// </summary>
        void KeepAliveProc(object obj) {

            int nDiffTick = Environment.TickCount - m_nLastTick;
            if (nDiffTick < RECHECK_TIME) {
                return;
            }

            if (m_nRetryCount > RES_TIMEOUT) {

                ATLog.e(TAG, "INFO. KeepAliveProc() - Retry Over Count");
                Close("Timeout retry connect");
                return;
            }

            ATLog.i(TAG, LEVEL_IO, String.Format("@@@@ DEBUG. KeepAliveProc() - [{0}, {1}]", nDiffTick, m_nRetryCount));
            Write("");

            m_nRetryCount++;
            m_nLastTick = Environment.TickCount;
        }
        #endregion

        #region Debug Methods

        /// <summary>
        /// Escapes CR and LF so a message logs on one line.
        /// </summary>
        public String GetDebug(String msg) {

            return msg.Replace("\r", "\\r").Replace("\n", "\\n");
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the reconnect flag given at construction.
        /// </summary>
        public bool TryReconnect {
            get {
                return m_isReconnect;
            }
        }
        #endregion

        #region HexUtil Class

        public class HexUtil {

            private const String TAG = "HexUtil";

            /// <summary>
            /// Converts two hex digits per byte. Example: "ABC" is padded to "ABC0" and gives
            /// {0xAB, 0xC0}. It returns null on invalid input.
            /// </summary>
            public static byte[] ToArray(String hex) {

                byte[] data = null;

                try {

                    if (hex.Length % 2 != 0) {

                        hex += "0";
                    }

                    data = new byte[hex.Length / 2];

                    for (int i = 0; i < hex.Length; i += 2) {

                        data[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
                    }

                } catch (Exception) {

                    ATLog.e(TAG, "ERROR. ToArray([{0}]) - Failed to convert data", hex);
                    return null;
                }

                return data;
            }

            /// <summary>
            /// Writes each byte as two uppercase hex digits, and returns an empty string if an
            /// exception is thrown.
            /// </summary>
            public static String ToString(byte[] data) {

                StringBuilder buffer = new StringBuilder();

                try {

                    foreach (byte tmp in data) {

                        buffer.AppendFormat("{0:X02}", tmp);
                    }

                } catch (Exception ex) {

                    ATLog.e(TAG, ex, "ERROR. ToString() - Failed to convert data");
                    return string.Empty;
                }

                return buffer.ToString();
            }

            /// <summary>
            /// Scans forward from start, compares every byte of comp at each position, and returns
            /// the first matching index or -1.
            /// </summary>
            public static int Find(byte[] dest, int start, byte[] comp) {

                bool bStatus = true;

                if (dest.Length + start < comp.Length) {

                    return -1;
                }

                for (int i = start, nEnd = dest.Length - comp.Length; i < nEnd; i++) {

                    bStatus = true;

                    for (int j = 0; j < comp.Length; j++) {

                        bStatus &= dest[i + j] == comp[j];
                    }

                    if (bStatus) {

                        return i;
                    }
                }

                return -1;
            }

            /// <summary>
            /// Replaces the bytes in place and returns the same array.
            /// </summary>
            public static byte[] ReplaceAll(byte[] data, byte find, byte ch) {

                for (int i = 0; i < data.Length; i++) {

                    if (data[i] == find) {

                        data[i] = ch;
                    }
                }

                return data;
            }

            /// <summary>
            /// Replaces any byte in finds within [offset, offset+length) in place. It returns the
            /// same array so the caller can decode it directly, as RecvThreadProc does.
            /// </summary>
            public static byte[] ReplaceAll(byte[] data, int offset, int length, byte[] finds, byte ch) {

                for (int i = offset; i < offset + length; i++) {

                    for (int j = 0; j < finds.Length; j++) {

                        if (data[i] == finds[j]) {

                            data[i] = ch;
                        }
                    }
                }

                return data;
            }
        }

        #endregion

    }
}
