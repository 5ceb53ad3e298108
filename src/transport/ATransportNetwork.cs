/*
 * Connects to a device over TCP, logs in with a text request, then exchanges framed packets whose
 * 8-byte header is the 6-byte session ID the server returned followed by a 2-byte payload length.
 * connect starts an asynchronous connect whose callback sets socket options, runs the login
 * exchange and starts a receive thread. That thread splits incoming bytes into packets and pushes
 * their payloads onto the inherited queue that read and available serve. A keep-alive timer owned
 * by the receive thread sends empty packets. Close tears down stream, client and thread, and after
 * an error can schedule a one-shot reconnect that reuses the session ID.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Management;

using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.transport.types;

namespace com.draderio.lib.transport
{
	public class ATransportNetwork : ATransport
	{
		private const int HEXDUMP = 5;

		/// <summary>
		/// First token the login response must start with; the login request also embeds it after
		/// "LOGIN *".
		/// </summary>
		private const String MSG_RESPONSE = "HTTP/1.1"; 
		private const String NAME_SESSION = "SESSION:";

		/// <summary>
		/// Session ID length in bytes; it starts every packet header, and GetSession builds 12 hex
		/// digits from it.
		/// </summary>
		private const int MAX_SESSION = 6;
		/// <summary>
		/// Receive buffer size; a packet whose header plus payload exceeds it (a payload above 4088
		/// bytes) makes the receive thread throw and close.
		/// </summary>
		private readonly int MAX_BUF_SIZE = 4096;

		private const int MAX_LENGTH = 2;
		/// <summary>
		/// Header size: 6 session bytes plus the 2-byte payload length from BitConverter, so the
		/// length follows the machine's byte order on both send and receive.
		/// </summary>
		private const int MAX_HEADER = 8;
		/// <summary>
		/// Keep-alive timer period in milliseconds; KeepAliveProc only sends once RECHECK_TIME has
		/// passed, so a probe goes out about once a second.
		/// </summary>
		private const int CHECK_KEEPALIVE_TIME = 250;
		private const int RECHECK_TIME = 1000;
        /// <summary>
        /// Used both as the sleep in milliseconds when the stream can't be read and as the number
        /// of unanswered keep-alives KeepAliveProc tolerates.
        /// </summary>
        private const int RES_TIMEOUT = 10;

		/// <summary>
		/// Delay before the one-shot reconnect timer that Close schedules after an error.
		/// </summary>
		private const int RECONNECT_TRY_INTERVAL_TIME = 2000;

		private const int RECV_TIMEOUT = 2000;

		private const int SEND_BUFFER = 4096;
		private const int RECV_BUFFER = 4096;

		private const String DEFAULT_PASSWORD = "1234";

		/// <summary>
		/// Bytes replaced with a space (0x20) in each received payload before it is decoded and
		/// queued.
		/// </summary>
		private readonly byte[] CONTROLCHARS = { 0x1C, 0x1D, 0x1E, 0x1F };

		private TcpClient					m_Client;
		private NetworkStream				m_Stream;

        private String                      m_strAddr;
		private Int32						m_nPort;
		private String						m_strPassword;

		/// <summary>
		/// Session ID from the login response; every outgoing packet starts with it and the receive
		/// thread finds packets by searching for it. Null until login succeeds.
		/// </summary>
		private byte[]						m_Session;

		private Thread						m_RecvThread;

		private System.Threading.Timer		m_timerKeepAlive;

		private Int32						m_nLastTick;
		/// <summary>
		/// Keep-alives sent since the last complete packet arrived; reset by the receive thread and
		/// by Close.
		/// </summary>
		private Int32						m_nRetryCount;

		/// <summary>
		/// When true, an error Close after a successful login schedules a reconnect.
		/// </summary>
		private bool						m_isReconnect;
		/// <summary>
		/// Set only after login completes in EndConnect and cleared by disconnect or a final Close;
		/// it stays true across an error Close so GetSession reuses the session ID and Close keeps
		/// rescheduling reconnects.
		/// </summary>
		private bool						m_isConnected;

		/// <summary>
		/// One-shot timer for a pending reconnect; Close creates it only while null, so at most one
		/// reconnect is pending.
		/// </summary>
		private System.Threading.Timer		m_ReconnectTimer;

		/// <summary>
		/// Defaults: empty address, port 0, default password and reconnect enabled.
		/// </summary>
		public ATransportNetwork()
		{
			TAG					= typeof(ATransportNetwork).Name;

			mConnType			= ConnectType.Wifi;

			m_Client			= null;
			m_Stream			= null;

			m_strAddr			= String.Empty;
			m_nPort				= 0;
			m_strPassword		= DEFAULT_PASSWORD;

			m_Session			= null;

			m_RecvThread		= null;
			m_timerKeepAlive	= null;

			m_nLastTick			= 0;
			m_nRetryCount		= 0;

			m_isReconnect		= true;
			m_isConnected		= false;

			m_ReconnectTimer	= null;
		}

		/// <summary>
		/// Same as the password overload but with the default password.
		/// </summary>
		public ATransportNetwork(DeviceType type, String name, String address, Int32 port, bool reconnect) : base(type, name, address)
		{
			mConnType			= ConnectType.Wifi;

			m_Client			= null;
			m_Stream			= null;

			m_strAddr			= address;
			m_nPort				= port;
			m_strPassword		= DEFAULT_PASSWORD;

			m_Session			= null;

			m_RecvThread		= null;
			m_timerKeepAlive	= null;

			m_nLastTick			= 0;
			m_nRetryCount		= 0;

			m_isReconnect		= reconnect;
			m_isConnected		= false;

			m_ReconnectTimer	= null;
		}

		public ATransportNetwork(DeviceType type, String name, String address, Int32 port, bool reconnect, String password) : base(type, name, address)
		{
			mConnType			= ConnectType.Wifi;

			m_Client			= null;
			m_Stream			= null;

			m_strAddr			= address;
			m_nPort				= port;
			m_strPassword		= password;

			m_Session			= null;

			m_RecvThread		= null;
			m_timerKeepAlive	= null;

			m_nLastTick			= 0;
			m_nRetryCount		= 0;

			m_isReconnect		= reconnect;
			m_isConnected		= false;

			m_ReconnectTimer	= null;
		}

		/// <summary>
		/// Returns true as soon as the asynchronous connect has started; the link is usable only
		/// when EndConnect finishes login and RecvResAuth sets the Connected state. A reconnect
		/// calls this again and creates a new client.
		/// </summary>
		public override bool connect()
		{
			try
			{
				setState(ConnectState.Connecting);

				m_Client					= new TcpClient();
				m_Client.BeginConnect(m_strAddr, m_nPort, new AsyncCallback(EndConnect), null);
			}
			catch (Exception)
			{
				setState(ConnectState.Disconnected);

				ATLog.e(TAG, "ERROR. Connect([{0}], {1}, [{2}]) - Failed to connect device", m_strAddr, m_nPort, "****");
				return false;
			}

			ATLog.i(TAG, LEVEL_L4, "INFO. Connect([{0}], {1}, [{2}])", m_strAddr, m_nPort, "****");
			return true;
		}

		/// <summary>
		/// Clearing m_isConnected first sends any error Close racing with this one into the
		/// no-reconnect branch; the empty error then cancels a pending reconnect timer.
		/// </summary>
		public override void disconnect()
		{
			m_isConnected = false;

			Close(String.Empty);
		}

		/// <summary>
		/// Builds and sends one framed packet: session ID, UTF-8 byte count, then the bytes.
		/// KeepAliveProc calls it with an empty string, which sends a bare 8-byte header that the
		/// receiver treats as a keep-alive. A send failure goes to Close with the error, which may
		/// schedule a reconnect.
		/// </summary>
		private void Write(String data)
		{
			byte[] packet	= null;
			byte[] buffer	= null;
			byte[] length	= null;
			Int32 size		= 0;

			if (m_Session == null)
			{
				ATLog.e(TAG, "ERROR. Write([{0}]) - Failed to invalid session ID");
				return;
			}

			try
			{
				if(String.IsNullOrEmpty(data))
                {
					size = 0;
				}
				else
                {
					buffer	= Encoding.UTF8.GetBytes(data);
					size	= buffer.Length;
				}

				length	= BitConverter.GetBytes((UInt16)size);
				// For "AB" the packet is 10 bytes: 6 session bytes, the length bytes 02 00 on a
				// little-endian machine, then 0x41 0x42.
				packet	= new byte[(MAX_HEADER + size)];

				Array.Copy(m_Session, packet, m_Session.Length);
				Array.Copy(length, 0, packet, (MAX_SESSION), length.Length);

				if (size > 0)
				{
					Array.Copy(buffer, 0, packet, MAX_HEADER, size);
				}
				
				m_Stream.Write(packet, 0, packet.Length);

				if (!String.IsNullOrEmpty(data))
				{
					ATLog.e(TAG, "SEND. [{0}]", data);
				}
			}
			catch (Exception ex)
			{
				ATLog.e(TAG, ex, "ERROR. Write([{0}]) - Faield to send data", data);
				Close(ex.Message);
			}
		}

		/// <summary>
		/// Sends length bytes of data starting at offset as one packet with the same 8-byte header
		/// as Write(String). Returns 0 when not Connected, without a session or on a send error,
		/// otherwise length.
		/// </summary>
		public override Int32 write(byte[] data, Int32 offset, Int32 length)
		{
			if(getState() != ConnectState.Connected)
            {
				return 0;
            }

			byte[] packet	= null;
			byte[] buffer	= null;
			byte[] body		= null;
			byte[] fields	= null;
			Int32 size		= 0;

			if(m_Session == null)
            {
				ATLog.e(TAG, "ERROR. Write([{0}]) - Failed to invalid session ID", Dump.dump(data));
				return 0;
            }

			try
            {
				body	= data;
				size	= length;
				fields	= BitConverter.GetBytes((UInt16)size);
				packet	= new byte[(MAX_HEADER + size)];

				Array.Copy(m_Session, packet, m_Session.Length);
				Array.Copy(fields, 0, packet, (MAX_SESSION), fields.Length);

				if(size > 0)
                {
					Array.Copy(body, offset, packet, MAX_HEADER, size);
				}

				m_Stream.Write(packet, 0, packet.Length);

				if(data != null && data.Length > 0)
					ATLog.i(TAG, LEVEL_IO, "SEND. [{0}]", Dump.dump(data));
            }
			catch (Exception ex)
            {
				ATLog.e(TAG, ex, "ERROR. Write([{0}]) - Faield to send data", Dump.dump(data));
				Close(ex.Message);
				return 0;
            }

			return length;
		}

		public override void listen()
		{
		}

		/// <summary>
		/// The timeout is ignored; the send is the same as the overload without it.
		/// </summary>
		public override Int32 write(byte[] data, Int32 offset, Int32 length, Int32 timeout)
		{
			return write(data, offset, length);
		}

		/// <summary>
		/// Counts bytes already queued by the receive thread, not bytes still waiting on the
		/// socket.
		/// </summary>
		public override Int32 available()
		{
			return mQueue.getSize();
		}
		
		/// <summary>
		/// Makes one attempt: copies up to length queued bytes and returns that count, or waits 100
		/// ms and returns 0 if the queue is empty. Returns -1 if the queue throws.
		/// </summary>
		public override Int32 read(byte[] data, Int32 offset, Int32 length)
        {
			Int32 read = 0;

			try
			{
				if(mQueue.getSize() > 0)
                {
					read = mQueue.dequeue(data, (offset + read), length - read);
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
		/// Loops until exactly length bytes are copied. The timeout is checked only while the queue
		/// is empty and is measured from the call's start, so with length 10 and timeout 500, four
		/// bytes followed by silence give -1 after about 500 ms with those four bytes already in
		/// data. A queue exception returns 0.
		/// </summary>
		public override Int32 read(byte[] data, Int32 offset, Int32 length, Int32 timeout)
		{
			Int32 read	= 0;
			Int32 count	= 0;
			Int32 start	= Environment.TickCount;

			while (read < length)
			{
				try
				{
					if (mQueue.getSize() > 0)
					{
						count = mQueue.dequeue(data, (offset + read), length - read);
					}
					else
                    {
						count = 0;

						if ((Environment.TickCount - start) > timeout)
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

				read += count;
			}

			return read;
		}

		/// <summary>
		/// Runs once on a timer thread; disposing and clearing the timer first lets Close schedule
		/// a fresh one if this attempt fails.
		/// </summary>
		private void ReconnectTimerCallback(Object state)
		{
			if (null != m_ReconnectTimer)
			{
				m_ReconnectTimer.Dispose();
				m_ReconnectTimer = null;
			}
			
			Reconnect();

			ATLog.i(TAG, LEVEL_L4, "INFO. ReconnectTimerCallback()");
		}

		/// <summary>
		/// Only a synchronous failure of connect is seen here, and it ends the retries because
		/// connect sets Disconnected; failures in the connect callback go to Close, which can
		/// schedule another attempt.
		/// </summary>
		private void Reconnect()
		{	
			if (!connect())
			{
				ATLog.e(TAG, "ERROR. Reconnect() - Failed to reconnect device");
				return;
			}

			ATLog.i(TAG, LEVEL_L4, "INFO. Reconnect()");
		}

		/// <summary>
		/// An empty error means a deliberate shutdown: it cancels any pending reconnect and sets
		/// Disconnected. A non-empty error schedules a reconnect when reconnect is enabled and a
		/// login had succeeded, otherwise it sets Disconnected.
		/// </summary>
		private void Close(String error)
		{
			m_nRetryCount = 0;

			// A second error Close after everything is already torn down, such as the receive
			// thread failing after the keep-alive closed the stream, returns here without changing
			// state again.
			if (null == m_Client && null == m_Stream && null == m_RecvThread && !String.IsNullOrEmpty(error))
				return;

			// Interlocked.Exchange lets only one of several concurrent callers close each
			// resource.
			NetworkStream stream = Interlocked.Exchange(ref m_Stream, null);
			if (null != stream)
				stream.Close();

			TcpClient client = Interlocked.Exchange(ref m_Client, null);
			if (null != client)
				client.Close();

			Thread thread = Interlocked.Exchange(ref m_RecvThread, null);
			// Close also runs on the receive thread itself; joining it there would block forever,
			// so that case is skipped. Closing the stream first makes a blocked Read on that
			// thread fail, so the join can finish.
			if (null != thread && thread.IsAlive && thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
				thread.Join();

			if (String.IsNullOrEmpty(error))
			{
				if (null != m_ReconnectTimer)
				{
					m_ReconnectTimer.Dispose();
					m_ReconnectTimer = null;
				}

				m_isConnected = false;
				setState(ConnectState.Disconnected);
			}
			else
			{
				if (m_isReconnect && m_isConnected)
				{
					if (null == m_ReconnectTimer)
						m_ReconnectTimer = new System.Threading.Timer(ReconnectTimerCallback, null, RECONNECT_TRY_INTERVAL_TIME, -1);
				}
				else
				{
					m_isConnected = false;
					setState(ConnectState.Disconnected);
				}
			}

			ATLog.i(TAG, LEVEL_L4, "INFO. Close([{0}])", error);
		}

		/// <summary>
		/// Sends the login text in one write before any framed traffic: a "LOGIN *HTTP/1.1" line, a
		/// "SESSION:" line with 12 hex digits, a slash and the colon-free MAC, and a "PASSWORD:"
		/// line; the log copy masks the password.
		/// </summary>
		private bool SendReqAuth()
		{
			// The MAC is looked up for the local address the TCP connection is bound to; an empty
			// lookup leaves nothing after the slash.
			String macaddr	= GetMacAddress(((IPEndPoint)m_Client.Client.LocalEndPoint).Address.ToString()).Replace(":", "");
			String session	= GetSession();

			String strReq	= String.Format("LOGIN *{0}\r\n{1}{2}/{3}\r\n{4}{5}\r\n", MSG_RESPONSE, NAME_SESSION, session, macaddr, "PASSWORD:", m_strPassword);
			String strLog	= String.Format("LOGIN *{0}\r\n{1}{2}/{3}\r\n{4}{5}\r\n", MSG_RESPONSE, NAME_SESSION, session, macaddr, "PASSWORD:", "****");

			if (!m_Stream.CanWrite)
			{
				ATLog.e(TAG, "ERROR. SendReqAuth() - Failed to can not send request auth");
				Close("Failed to can not send request auth");
				return false;
			}

			byte[] buffer = Encoding.UTF8.GetBytes(strReq);

			try
			{
				m_Stream.Write(buffer, 0, buffer.Length);
			}
			catch (Exception ex)
			{
				ATLog.e(TAG, "ERROR. SendReqAuth() - Failed to send request auth");
				Close(ex.Message);
				return false;
			}

			ATLog.i(TAG, LEVEL_L4, "INFO. SendReqAuth()\r\n{0}", strLog);
			return true;
		}

		/// <summary>
		/// Reads the login response once, up to 1024 bytes, and parses only what that read
		/// returned. For "HTTP/1.1 200 OK" followed by "SESSION:0A0B0C0D0E0F" the code is 200 and
		/// the session becomes those six bytes; then the receive thread starts and the state
		/// becomes Connected. Each failure closes with a message, which can trigger a reconnect.
		/// </summary>
		private bool RecvResAuth()
		{
			String	response	= String.Empty;
			// Cleared so a failed login leaves no old session for the write methods to use.
			m_Session = null;

			if (!m_Stream.CanRead)
			{
				ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to can not read response auth");
				Close("Failed to can not read response auth");
				return false;
			}

			try
			{
				Byte[] buffer	= new Byte[1024];
				Int32 length	= m_Stream.Read(buffer, 0, buffer.Length);

				if (length <= 0)
				{
					ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to not reponse auth");
					Close("Failed to not reponse auth");
					return false;
				}

				response = Encoding.UTF8.GetString(buffer, 0, length);
			}
			catch (Exception ex)
			{
				if (null != m_Client && m_Client.Client.Connected)
				{
					ATLog.e(TAG, ex, "ERROR. RecvResAuth() - Failed to disconnect session");
					Close("Failed to disconnect session");
				}
				else
				{
					ATLog.i(TAG, LEVEL_L4, "INFO. RecvResAuth() - Disconnected");
					Close(ex.Message);
				}
				return false;
			}

			String[] lines = System.Text.RegularExpressions.Regex.Split(response, "\r\n");
			if(lines.Length == 0)
			{
				ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to invalid response auth");
				Close("Failed to invalid response auth");
				return false;
			}

			if(lines[0].StartsWith(MSG_RESPONSE) == false)
			{
				ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to invalid response auth format");
				Close("Failed to invalid response auth format");
				return false;
			}

			Int32 code = 0;
			Int32 index = -1;
			String msg = String.Empty;

			// Text after the first space of the status line, such as "200 OK"; the code is
			// everything before the next space, so a status line with no reason text fails here.
			String info = GetValue(lines[0], " ");
			try
			{
				if ((index = info.IndexOf(" ")) == -1)
				{
					ATLog.e(TAG, "ERROR. RecvResAuth() - Fialed to not found response code to auth");
					Close("Fialed to not found response code to auth");
					return false;
				}
				code = Int32.Parse(info.Substring(0, index));
				msg  = info.Substring(index + 1);

				if (code != 200)
				{
					ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to invalid response auth [{0}, {1}]", code, msg);
					Close(msg);
					return false;
				}
			}
			catch (Exception ex)
			{
				ATLog.e(TAG, ex, "ERROR. RecvResAuth() - Failed to parse response auth");
				Close("Failed to parse response auth");
				return false;
			}

			String session = String.Empty;
			// Only the first SESSION: line after the status line is used; GetValue takes the text
			// after its first colon.
			for (var i = 1; i < lines.Length; i++)
            {
				if (lines[i].StartsWith(NAME_SESSION))
                {
					session = GetValue(lines[i], ":");
					break;
                }
            }

			if(session == String.Empty)
			{
				ATLog.e(TAG, "ERROR. RecvResAuth() - Failed to invalid response auth info [{0}, {1}]", code, msg);
				Close("Failed to not found session");
				return false;
			}

			try
            {
				m_Session = HexUtil.ToArray(session);
            }
			catch(Exception ex)
            {
				ATLog.e(TAG, ex, "ERROR. RecvResAuth() - Failed to invalid response auth session [{0}, {1}]", code, msg);
				Close("Failed to not found session");
				return false;
            }

			Thread.Sleep(100);

			// The thread is started before the state becomes Connected, which is the state write
			// checks.
			m_RecvThread = new Thread(new ThreadStart(RecvThreadProc));
			m_RecvThread.Start();

			setState(ConnectState.Connected);

			ATLog.i(TAG, LEVEL_L4, "INFO. RecvResAuth()\r\n{0}", response);
			return true;
		}

		/// <summary>
		/// Reuses the current session ID as 12 uppercase hex digits when logging in again after a
		/// successful login; otherwise it makes 6 random bytes, seeded from the tick count.
		/// </summary>
		private String GetSession()
		{
			String				strSession	= String.Empty;
			StringBuilder		builder		= new StringBuilder();

			if (m_isConnected && m_Session != null && m_Session.Length == MAX_SESSION)
			{
				foreach (Byte ch in m_Session)
				{
					builder.AppendFormat("{0:X02}", ch);
				}
			}
			else
            {
				Random random = new Random(Environment.TickCount);

				for(Int32 i = 0; i < MAX_SESSION; i++)
                {
					builder.AppendFormat("{0:X02}", random.Next() % 256);
				}
			}
			strSession = builder.ToString();

			ATLog.i(TAG, LEVEL_L4, "INFO. GetSession() - [{0}]", strSession);
			return strSession;
		}

		/// <summary>
		/// Returns the trimmed text after the first occurrence of token, or an empty string when
		/// token is absent; "SESSION: 0A0B" with ":" gives "0A0B".
		/// </summary>
		private String GetValue(String msg, String token)
		{
			String str = String.Empty;
			Int32 index = msg.IndexOf(token);
			if(index < 0)
			{
				ATLog.e(TAG, "ERROR. GetValue([{0}], [{1}]) - Failed to not found token", msg, token);
				return "";
			}

			str = msg.Substring(index + token.Length).Trim();
			ATLog.i(TAG, LEVEL_L4, "INFO. GetValue([{0}], [{1}]) - [{2}]", msg, token, str);
			return str;
		}

		/// <summary>
		/// Runs as the BeginConnect callback on a thread-pool thread and drives the whole login:
		/// finish the connect, set socket options, get the stream, send the request, read the
		/// response. Each helper closes on its own failure, so this only returns. m_isConnected is
		/// set only when every step succeeded.
		/// </summary>
		private void EndConnect(IAsyncResult ar)
		{
			try
			{
				m_Client.EndConnect(ar);
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. EndConnect() - Failed to connect device");
				Close("Failed to connect device");
				return;
			}

			try
			{
				// Socket-level keep-alive plus NoDelay, so small frames such as the 8-byte
				// keep-alive are sent without waiting for more data.
				m_Client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
				
				m_Client.ReceiveBufferSize	= SEND_BUFFER;
				m_Client.SendBufferSize		= RECV_BUFFER;
				m_Client.Client.NoDelay		= true;
			}
			catch (Exception ex)
			{
				ATLog.e(TAG, ex, "ERROR. EndConnect() - Failed to set socket option");
				Close(ex.Message);
				return;
			}

			m_Stream = m_Client.GetStream();

			if (!SendReqAuth())
			{
				ATLog.e(TAG, "ERROR. EndConnect() - Failed to send request auth");
				return;
			}

			if(!RecvResAuth())
			{
				ATLog.e(TAG, "ERROR. EndConnect() - Failed to receive response auth");
				return;
			}

			m_isConnected = true;

			ATLog.i(TAG, LEVEL_L4, "INFO. EndConnect()");
		}

		/// <summary>
		/// Queries WMI for IP-enabled adapters and returns the MACAddress of one whose IPAddress
		/// list contains addr, in the colon form that SendReqAuth strips. Returns an empty string
		/// when none matches or the query throws.
		/// </summary>
		private String GetMacAddress(String addr)
        {
			String mac = String.Empty;
			try
			{
				var search = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration WHERE IPEnabled='TRUE'");
				var adapter = search.Get();
				foreach (var result in adapter)
				{
					foreach (var ip in (string[])result["IPAddress"])
					{
						if(ip == addr)
                        {
							if(result["MACAddress"] != null)
                            {
								mac = result["MACAddress"].ToString();
								ATLog.e(TAG, "INFO. GetMacAddress([{0}]) - [{1}]", addr, mac);
								break;
							}
                        }

						if (!String.IsNullOrEmpty(mac))
							break;
					}
				}
			}
			catch (Exception)
			{
				ATLog.e(TAG, "INFO. GetMacAddress([{0}]) - Failed to get MAC address", addr);
				return String.Empty;
			}
			return mac;
		}

		/// <summary>
		/// Owns the keep-alive timer for its lifetime. Bytes build up in buffer, with nTotRecv
		/// counting those not yet consumed; each pass extracts every complete packet, skips
		/// zero-length keep-alives, queues payloads and moves any partial packet to the front. An
		/// exception, including an oversized length, closes with the error and ends the thread.
		/// </summary>
		private void RecvThreadProc()
		{
			String		data		= String.Empty;
			Byte[]		buffer		= new Byte[MAX_BUF_SIZE];
			Int32		nTotRecv	= 0;
			Int32		nRecvLength	= 0;
			Int32		nRemain		= 0;
			Int32		nPos		= -1;
			UInt16		nMsgLen		= 0;

			Int32		nOffset		= 0;
			Int32		nTotLength	= 0;
			Int32		nActLength	= 0;

			ATLog.i(TAG, LEVEL_L4, "+++ INFO. RecvThreadProc()");

			m_timerKeepAlive = new System.Threading.Timer(KeepAliveProc, null, CHECK_KEEPALIVE_TIME, CHECK_KEEPALIVE_TIME);

			while (true)
            {
				try
				{
					if (!m_Stream.CanRead)
                    {
						ATLog.e(TAG, "@@@@ DEBUG. Not can read data");
						Thread.Sleep(RES_TIMEOUT);
						continue;
                    }

					// New bytes go after the unconsumed ones, so a packet split across reads is
					// put back together.
					nRemain = buffer.Length - nTotRecv;
					nRecvLength = m_Stream.Read(buffer, nTotRecv, nRemain);

					if (nRecvLength <= 0)
					{
						ATLog.e(TAG, "ERROR. RecvThreadProc() - Received bytes [{0}]", nRecvLength);
						Close("Disconnect connection");
						break;
					}

					nTotRecv += nRecvLength;
				
					nOffset = 0;
					// nTotLength fixes the end of valid data for this pass while nTotRecv shrinks
					// as packets are consumed.
					nTotLength = nTotRecv;
					while (nTotRecv >= MAX_HEADER)
					{
						// Scans from nOffset for the session ID; bytes between nOffset and a match
						// are skipped once that packet is consumed.
						if ((nPos = HexUtil.Find(buffer, nOffset, m_Session)) < 0)
						{
							ATLog.e(TAG, "@@@@ DEBUG. Not found session id [{0}, [{1}]]", nOffset, Dump.dump(m_Session));
							break;
						}
						
						if ((nPos + MAX_HEADER) > nTotLength)
						{
							ATLog.e(TAG, "@@@@ DEBUG. Incomplete packet header [{0}, {1}]", nPos, nTotLength);
							break;
						}

						nMsgLen = BitConverter.ToUInt16(buffer, nPos + m_Session.Length);

						if ((nMsgLen + MAX_HEADER) > buffer.Length)
						{
							throw new ProtocolViolationException(String.Format("Packet length exceeds receive buffer [{0}, {1}]", nMsgLen, buffer.Length));
						}

						if ((nPos + MAX_HEADER + nMsgLen) > nTotLength)
						{
							ATLog.e(TAG, "@@@@ DEBUG. Invalid packet length [{0}, {1}]", nMsgLen, nTotRecv);
							break;
						}

						// Any complete packet, data or keep-alive, shows the peer is alive, so the
						// keep-alive retry count restarts.
						m_nRetryCount = 0;

						// Keep Alive Protocol
						if (nMsgLen <= 0)
						{
							nOffset = nPos + MAX_HEADER;
							nTotRecv = nTotLength - nOffset;
							continue;
						}

						HexUtil.ReplaceAll(buffer, nPos + MAX_HEADER, nMsgLen, CONTROLCHARS, 0x20);
						data = Encoding.UTF8.GetString(buffer, nPos + MAX_HEADER, nMsgLen);

						// With 30 bytes held, a 10-byte packet at 0 and a second header at 10
						// claiming 16 payload bytes: the first pass leaves nOffset 10 and nTotRecv
						// 20, the second breaks on the length check, and the 20 bytes move to the
						// front for the next Read.
						nOffset =  nPos + MAX_HEADER + nMsgLen;
						nTotRecv = nTotLength - nOffset;

						ATLog.i(TAG, LEVEL_DUMP, "@@@@ DEBUG. RECV. [{0}, {1}, {2}, {3}, {4}, {5}]", nTotRecv, nTotLength, nOffset, nPos, MAX_HEADER, nMsgLen);

						ATLog.i(TAG, LEVEL_DUMP, "RECV. [{0}]", GetDebug(data));

						// The payload is decoded and re-encoded as UTF-8, so queued bytes can
						// differ from the received ones where the payload held invalid UTF-8.
						byte[] bytes = Encoding.UTF8.GetBytes(data);
						try
                        {
							mQueue.enqueue(bytes, 0, bytes.Length);
						}
						catch(Exception e)
                        {
							ATLog.e(TAG, "ERROR. Failed to enqueue data - [{0}]", e.Message);
							return;
						}
                    }

					if (nOffset > 0 && nTotRecv > 0)
						Array.Copy(buffer, nOffset, buffer, 0, nTotRecv);
				}
				catch (Exception ex)
				{
					ATLog.e(TAG, "ERROR. RecvThradProc() - Failed to receive data");

					if (null != m_Client && m_Client.Client.Connected)
					{
						ATLog.e(TAG, ex, "ERROR. RecvThreadProc() - Failed to receive data");
					}

					Close(ex.Message);
					break;
				}
            }

			// Dispose with a wait handle does not block; it signals once running callbacks finish.
			if(m_timerKeepAlive != null)
            {
				ManualResetEvent wait = new ManualResetEvent(false);
				m_timerKeepAlive.Dispose(wait);
				m_timerKeepAlive = null;
				wait.Close();
			}

			ATLog.i(TAG, LEVEL_L4, "--- INFO. RecvThreadProc()");
		}

		/// <summary>
		/// Runs every 250 ms but sends at most once per second. Each send raises m_nRetryCount and
		/// only a complete incoming packet resets it; once the count exceeds 10, after about eleven
		/// seconds of silence from the peer, the link closes with an error, which can lead to a
		/// reconnect.
		/// </summary>
		private void KeepAliveProc(Object obj)
		{
			Int32 diff = Environment.TickCount - m_nLastTick;
			if (diff < RECHECK_TIME)
				return;

			if(m_nRetryCount > RES_TIMEOUT)
            {
				ATLog.e(TAG, "INFO. KeepAliveProc() - Retry Over Count");
				Close("Timeout retry connect");
				return;
            }

			ATLog.i(TAG, LEVEL_IO, String.Format("@@@@ DEBUG. KeepAliveProc() - [{0}, {1}]", diff, m_nRetryCount));

			Write("");

			m_nRetryCount++;
			m_nLastTick = Environment.TickCount;
		}

		/// <summary>
		/// Escapes CR and LF so a message logs on one line; a trailing CR LF becomes the four
		/// characters \r\n.
		/// </summary>
		public String GetDebug(String msg)
        {
			return msg.Replace("\r", "\\r").Replace("\n", "\\n");
        }

		/// <summary>
		/// Reports the reconnect flag given to the constructor.
		/// </summary>
		public Boolean TryReconnect
        {
			get
            {
				return m_isReconnect;
            }
        }

		public class HexUtil
		{
			private const String TAG = "HexUtil";

			/// <summary>
			/// Parses two hex digits per byte, padding an odd-length string with a trailing '0', so
			/// "ABC" becomes {0xAB, 0xC0}. Returns null instead of throwing on bad digits.
			/// </summary>
			public static Byte[] ToArray(String hex)
			{
				Byte[] data = null;

				try
				{
					if (0 != (hex.Length % 2))
						hex += '0';

					data = new Byte[hex.Length / 2];
					for (Int32 i = 0; i < hex.Length; i += 2)
					{
						data[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
					}
				}
				catch (Exception)
				{
					ATLog.e(TAG, "ERROR. ToArray([{0}]) - Failed to convert data", hex);
					return null;
				}
				return data;
			}

			/// <summary>
			/// Two uppercase hex digits per byte; a null array is caught and gives an empty string.
			/// </summary>
			public static String ToString(Byte[] data)
			{
				StringBuilder builder = new StringBuilder();
				try
				{
					foreach (Byte ch in data)
					{
						builder.AppendFormat("{0:X02}", ch);
					}
				}
				catch (Exception ex)
				{
					ATLog.e(TAG, ex, "ERROR. ToString() - Failed to convert data");
					return String.Empty;
				}
				return builder.ToString();
			}

			/// <summary>
			/// Plain search for comp in dest from start, returning the first match index or -1:
			/// dest {1,2,3,4}, comp {3,4}, start 0 gives 2. The whole array is searched, not only a
			/// filled prefix.
			/// </summary>
			public static int Find(Byte[] dest, Int32 start, Byte[] comp)
			{
				Boolean isEquals = true;
				if (dest.Length + start < comp.Length)
					return -1;

				for (Int32 outer = start, max = dest.Length - comp.Length; outer <= max; outer++)
				{
					isEquals = true;
					for (Int32 inner = 0; inner < comp.Length; inner++)
					{
						isEquals &= (dest[outer + inner] == comp[inner]);
					}

					if (isEquals)
						return outer;
				}

				return -1;
			}

			/// <summary>
			/// Replaces every occurrence in place and returns the same array.
			/// </summary>
			public static byte[] ReplaceAll(byte[] data, byte find, byte ch)
			{
				for (Int32 i = 0; i < data.Length; i++)
				{
					if (data[i] == find)
						data[i] = ch;
				}
				return data;
			}

			/// <summary>
			/// Works in place on data[offset] through data[offset+length-1] only, replacing any
			/// byte found in finds with ch.
			/// </summary>
			public static byte[] ReplaceAll(byte[] data, Int32 offset, Int32 length, byte[] finds, byte ch)
			{
				for (int i = offset; i < (offset + length); i++)
				{
					for (int j = 0; j < finds.Length; j++)
					{
						if (data[i] == finds[j])
							data[i] = ch;
					}
				}

				return data;
			}
		} //< HexUtil
	} //< ATransportNetwork
} // namespace com.draderio.lib.transport
