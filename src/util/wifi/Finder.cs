using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text.RegularExpressions;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util.wifi
{
    public sealed class Finder
    {
        /// <summary>
        /// Carries one discovered device: name (USN root urn), addr and port and mac (EXT), and
        /// session (USN device urn).
        /// </summary>
        public sealed class FindDeviceEventArgs : EventArgs
        {
            private string m_strName;
            private string m_strAddr;
            private int m_nPort;
            private string m_strMac;
            private string m_strSession;

            public FindDeviceEventArgs( string name, string addr, int port, string mac, string session )
            {
                this.m_strName = name;
                this.m_strAddr = addr;
                this.m_nPort = port;
                this.m_strMac = mac;
                this.m_strSession = session;
            }

            public string Name
            {
                get
                {
                    return this.m_strName;
                }
            }

            public string Address
            {
                get 
                {
                    return this.m_strAddr;
                }
            }

            public int Port
            {
                get 
                {
                    return this.m_nPort;
                }
            }

            public string Mac
            {
                get 
                {
                    return this.m_strMac;
                }
            }

            public string Session
            {
                get 
                {
                    return this.m_strSession;
                }
            }
        }

        /// <summary>
        /// One queued datagram, copied from MultiUdpClient's event args by the receive callback.
        /// </summary>
        private sealed class RecvDataItem 
        {
            private IPEndPoint m_EndPoint;
            private string m_strMsg;

            public RecvDataItem() {
                this.m_EndPoint = null;
                this.m_strMsg = string.Empty;
            }

            public RecvDataItem( IPEndPoint endPoint, string msg ) {
                this.m_EndPoint = endPoint;
                this.m_strMsg = msg;
            }

            public RecvDataItem( MultiUdpClient.ReceiveEventArgs e ) {
                this.m_EndPoint = e.EndPoint;
                this.m_strMsg = e.Message;
            }

            public IPEndPoint EndPoint
            {
                get 
                {
                    return this.m_EndPoint;
                }

                set
                {
                    this.m_EndPoint = value;
                }
            }

            public string Message 
            {
                get 
                {
                    return this.m_strMsg;
                }

                set 
                {
                    this.m_strMsg = value;
                }
            }
        }

        /// <summary>
        /// Set by Create and released by Destroy; the timer callback sends through it, so Start
        /// needs Create first.
        /// </summary>
        private MultiUdpClient m_Client;
        /// <summary>
        /// Shared between the socket receive callbacks, which enqueue, and the parse thread, which
        /// dequeues; both sides lock on the queue itself.
        /// </summary>
        private Queue<RecvDataItem> m_queRecvData;
        private readonly string TAG = typeof( Finder ).Name;
        /// <summary>
        /// Set by Start and cleared by Stop; IsDiscover reports whether it is set.
        /// </summary>
        private Timer m_timerAction;
        private Thread m_ParseThread;
        /// <summary>
        /// Loop flag of the parse thread; once it is false, the thread drains what is left in the
        /// queue and exits.
        /// </summary>
        private bool m_isAliveParse;

        public Finder()
        {
            this.m_Client = null;
            this.m_queRecvData = new Queue<RecvDataItem>();
            this.m_ParseThread = null;
            this.m_isAliveParse = false;
            this.m_timerAction = null;
            ATLog.i( TAG, ATLog.L2, "INFO. $Finder()");
        }

        public bool IsDiscover
        {
            get 
            {
                return this.m_timerAction != null;
            }
        }

        public event EventHandler<FindDeviceEventArgs> FindDevice;

        /// <summary>
        /// The parse thread is started before the socket so it is already draining the queue when
        /// the first datagram arrives. Its flag is raised before the start, so a Destroy that comes
        /// before the thread first runs still ends it.
        /// </summary>
        public bool Create()
        {
            this.m_ParseThread = new Thread( new ThreadStart( ParseThreadCallback ) );
            this.m_isAliveParse = true;
            this.m_ParseThread.Start();

            // Binds one socket per local IPv4 address on port 3400. The handler is attached before
            // Create begins receiving, because MultiUdpClient drops datagrams that arrive with no
            // subscriber.
            this.m_Client = new MultiUdpClient( 3400 );
            this.m_Client.Receive += this.Client_Receive;

            this.m_Client.JoinMulticastGroup( IPAddress.Parse( "233.192.120.50" ) );
            // With loopback off, the M-SEARCH datagrams this host sends are not looped back to its
            // own sockets.
            this.m_Client.MulticastLoopback = false;
            this.m_Client.Create();

            ATLog.i( TAG, ATLog.L2, "INFO. Create()" );
            // Returns true whenever it gets this far; exceptions from the steps above reach the
            // caller.
            return true;
        }

        public void Destroy()
        {
            // The timer goes first so that no M-SEARCH is sent through a client that is about to
            // be closed.
            this.Stop();

            if ( this.m_ParseThread != null ) 
            {
                // Clearing the flag and joining lets the thread finish parsing everything already
                // queued before this method goes on.
                if ( this.m_ParseThread.IsAlive )
                {
                    this.m_isAliveParse = false;
                    this.m_ParseThread.Join();
                }

                this.m_ParseThread = null;
            }

            if ( this.m_Client != null ) 
            {
                this.m_Client.DropMulticastGroup( IPAddress.Parse( "233.192.120.50" ) );
                this.m_Client.Close();
                this.m_Client = null;
            }

            ATLog.i( TAG, ATLog.L2, "INFO. Destroy()" );
        }

        public void Start()
        {
            // Due time 0 and period 1000 ms: the first M-SEARCH goes out at once, then one per
            // second on a thread-pool thread.
            this.m_timerAction = new Timer( this.ActionTimerCallback, null, 0, 1000 );
            ATLog.i( TAG, ATLog.L2, "INFO. Start()" );
        }

        public void Stop()
        {
            if ( this.m_timerAction == null ) 
            {
                return;
            }

            // Dispose(WaitHandle) signals evt after any callback already running has finished; the
            // wait is capped at 3000 ms so Stop blocks no longer than that on it.
            ManualResetEvent evt = new ManualResetEvent( false );
            this.m_timerAction.Dispose( evt );
            evt.WaitOne( 3000 );
            this.m_timerAction = null;
            ATLog.i( TAG, ATLog.L2, "INFO. Stop()" );
        }

        private void Client_Receive( object sender, MultiUdpClient.ReceiveEventArgs e )
        {
            // Runs on a socket callback thread, so it only copies and enqueues; parsing and
            // FindDevice happen on the parse thread.
            RecvDataItem item = new RecvDataItem( e );

            lock (this.m_queRecvData) 
            {
                this.m_queRecvData.Enqueue( item );
            }

            ATLog.i( TAG, ATLog.L2, "INFO. Client_Receive()" );
        }

        private void ParseThreadCallback()
        {
            RecvDataItem recvData = null;
                     
            ATLog.i( TAG, ATLog.L2, "+++ INFO. ParseThreadCallback()");

            // Polls the queue and sleeps 100 ms whenever it is empty, so a new datagram can wait
            // up to about that long before it is parsed.
            while ( this.m_isAliveParse ) 
            {
                if ( this.m_queRecvData.Count > 0 ) 
                {
                    lock (this.m_queRecvData) 
                    {
                        recvData = this.m_queRecvData.Dequeue();
                    }

                    ParseSSDP( recvData.Message );
                }
                else
                {
                    Thread.Sleep( 100 );
                }
            }

            // After the flag drops, the remaining items are still parsed, so datagrams enqueued
            // before Destroy are not discarded.
            while ( this.m_queRecvData.Count > 0 ) 
            {
                lock (this.m_queRecvData) 
                {
                    recvData = this.m_queRecvData.Dequeue(); 
                }

                ParseSSDP( recvData.Message );

            }

            ATLog.i( TAG, ATLog.L2, "--- INFO. ParseThreadCallback()");
        }

        private void ActionTimerCallback( Object state )
        {
            // Builds the request line "M-SEARCH *HTTP/1.1" followed by HOST, MAN, MX and ST
            // headers, each ended by CRLF, with ST naming the same device type that
            // ParseSSDPResponse requires; it is sent to the group from every bound socket.
            string strMsg = string.Format( "M-SEARCH *HTTP/1.1\r\nHOST:{0}:{1}\r\nMAN:ssdp:discover\r\nMX:30\r\nST:com.draderio.device.reader\r\n", "233.192.120.50", 3400 );
            this.m_Client.Send( strMsg, new IPEndPoint( IPAddress.Parse( "233.192.120.50" ), 3400 ) );
            ATLog.i( TAG, ATLog.L2, "INFO. ActionTimerCallback()");
        }

        private void ParseSSDP( string msg ) 
        {
            string[] lines = null;

            try
            {
                // The pattern is a literal CRLF, so a message that ends in CRLF also yields a
                // trailing empty line, which no header test matches.
                lines = Regex.Split( msg, "\r\n");

            }
            catch ( Exception e ) {
                ATLog.e( TAG, e, "ERROR. ParseSSDP() - Failed to invalid reponse" );
                return;
            }

            // A single line has no headers, so it cannot carry the fields the parsers need.
            if ( lines.Length < 2 ) 
            {
                ATLog.e( TAG, "ERROR. ParseSSDP() - Failed to invalid response line count");
                return;
            }

            // Any first line that is neither a response nor a NOTIFY, such as another host's
            // M-SEARCH, falls through to the final log and is ignored.
            if ( lines[ 0 ].StartsWith( "HTTP/1.1" ) ) 
            {
                int nCode = 0;
                int nStat = -1;
                string strRes = string.Empty;
                // For "HTTP/1.1 200 OK", GetValue returns "200 OK", and the space then splits it
                // into code 200 and reason "OK"; a bare "HTTP/1.1 200" has no second space and is
                // rejected.
                string strToken = this.GetValue( lines[ 0 ], " " );

                try
                {
                    if ( ( nStat = strToken.IndexOf( " " ) ) < 0 ) 
                    {
                        ATLog.e( TAG, "ERROR. ParseSSDP() - Failed to invalid SSDP response" );
                        return;
                    }

                    // A non-numeric code makes int.Parse throw into the catch below, which drops
                    // the message.
                    nCode = int.Parse( strToken.Substring( 0, nStat ) );
                    strRes = strToken.Substring( nStat + 1 );

                    if ( nCode != 200 ) 
                    {
                        ATLog.e( TAG, "ERROR. ParseSSDP() - Failed to invalid SSDP response [{0}, {1}]", nCode, strRes );
                        return;
                    }
                }
                catch ( Exception e ) {
                    ATLog.e( TAG, e, "ERROR. ParseSSDP() - Failed to parse SSDP response" );
                    return;
                }

                this.ParseSSDPResponse( lines );
            } 
            else if ( lines[ 0 ].StartsWith( "NOTIFY" ) ) 
            {
                // Whatever follows the first space, once trimmed, must be "*HTTP/1.1", the same
                // form the M-SEARCH request line uses.
                if ( this.GetValue( lines[ 0 ], " " ) != "*HTTP/1.1" )
                {
                    ATLog.e( TAG, "ERROR. ParseSSDP() - Failed to invalid notify version" );
                    return;
                }

                this.ParseSSDPNotify( lines );
            }

            ATLog.i( TAG, ATLog.L2, "INFO. ParseSSDP()" );
        }

        /// <summary>
        /// Walks the header lines and sets one bit of nRes per confirmed piece: 0x80 when SERVER
        /// matches, 0x40 when ST matches, 0x01, 0x02 and 0x04 for the address, mac and port from
        /// EXT, 0x08 for the deviceType part of USN, and 0x10 and 0x20 for the root and device urn.
        /// FindDevice is raised only when all eight bits are set.
        /// </summary>
        private void ParseSSDPResponse( string[] lines )
        {
            int nRes = 0;
            string strValue = string.Empty;
            string strAddr = string.Empty;
            string strMac = string.Empty;
            int nPort = 0;
            string strRootURN = string.Empty;
            string strDeviceURN = string.Empty;

            for ( int i = 1 ; i < lines.Length ; i++ ) 
            {
                // Each line has its own try, so one malformed header loses only its own bits and
                // the loop goes on.
                try
                {
                    // Headers are found by a case-sensitive prefix at the start of the line; a
                    // later copy of a header replaces any values it manages to parse, and bits set
                    // earlier stay set.
                    if ( lines[ i ].StartsWith( "SERVER" ) ) 
                    {
                        // Only this exact server string, after trimming, sets the bit; any other
                        // SERVER value leaves the response unreported.
                        if ( ( strValue = this.GetValue( lines[ i ], ":" ) ) == "AT388/1.0.0.1 UPnp/1.0 Test Device/2.0" ) 
                        {
                            nRes |= 0x80;
                        }
                    }
                    else if ( lines[ i ].StartsWith( "ST" ) )
                    {
                        if ( ( strValue = this.GetValue( lines[ i ], ":" ) ) == "com.draderio.device.reader" ) 
                        {
                            nRes |= 0x40;
                        }
                    }
                    else if ( lines[ i ].StartsWith( "EXT" ) )
                    {
                        int nStat = -1;
                        strValue = this.GetValue( lines[ i ], ":" );

                        if ( ( nStat = strValue.IndexOf( "/" ) ) >= 0 ) 
                        {
                            strAddr = strValue.Substring( 0, nStat );
                            nRes |= 0x01;
                            strValue = strValue.Substring( nStat + 1 );

                            if ( ( nStat = strValue.IndexOf( ":" ) ) >= 0 )
                            {
                                strMac = strValue.Substring( 0, nStat );
                                nRes |= 0x02;
                                // Bits 0x01 and 0x02 are already set before this parse, so a port
                                // that is not a number throws into the per-line catch with 0x04
                                // still clear, and no event follows.
                                nPort = int.Parse( strValue.Substring( nStat + 1 ) );
                                nRes |= 0x04;
                            }
                        }
                    }
                    else if ( lines[ i ].StartsWith( "USN" ) )
                    {
                        strValue = this.GetValue( lines[ i ], ":" );
                        // Expects exactly two parts around "::"; e.g.
                        // USN:deviceType:"reader"::urn:root/dev splits into deviceType:"reader"
                        // and urn:root/dev. Any other count skips the line.
                        string[] arrSN = Regex.Split( strValue, "::" );

                        if ( arrSN.Length != 2 ) 
                        {
                            continue;
                        }

                        foreach ( string usn in arrSN ) 
                        {
                            if ( usn.StartsWith( "deviceType" ) ) 
                            {
                                strValue = this.GetValue( usn, ":" ).Replace( "\"", "" );
                                nRes |= 0x08;
                            } 
                            else if ( usn.StartsWith( "urn" ) ) 
                            {
                                // For "urn:root/dev" this gives "root/dev", which is split at the
                                // first slash into root urn "root" and device urn "dev"; with no
                                // slash, neither bit is set.
                                strValue = this.GetValue( usn, ":" );
                                int nStat = -1;

                                if ( ( nStat = strValue.IndexOf( "/" ) ) >= 0 ) 
                                {
                                    strRootURN = strValue.Substring( 0, nStat );
                                    nRes |= 0x10;
                                    strDeviceURN = strValue.Substring( nStat + 1 );
                                    nRes |= 0x20;
                                }
                            }
                        }

                    }
                }
                catch ( Exception ) {
                }
            }

            // Example: a response with every header valid but a different SERVER value reaches
            // only 0x7F and raises nothing.
            if ( ( nRes & 0xFF ) == 0xFF ) 
            {
                if ( this.FindDevice != null ) 
                {
                    // Handlers run on the parse thread, once per matching message, so a device
                    // that answers each M-SEARCH is reported again for each answer.
                    FindDevice( this, new FindDeviceEventArgs( strRootURN, strAddr, nPort, strMac, strDeviceURN ) );
                }
            }

            ATLog.i( TAG, ATLog.L2, "INFO. ParseSSDPResponse({0})", lines.Length );
        }

        /// <summary>
        /// Uses the same bit scheme and EXT and USN parsing as ParseSSDPResponse, except that 0x80
        /// needs NTS to be "ssdp:alive" and 0x40 needs NT to be "upnp:com.draderio.device.reader".
        /// </summary>
        private void ParseSSDPNotify( string[] lines )
        {
            int nRes = 0;
            string strValue = string.Empty;
            string strAddr = string.Empty;
            string strMac = string.Empty;
            int nPort = 0;
            string strRootURN = string.Empty;
            string strDeviceURN = string.Empty;

            for ( int i = 1 ; i < lines.Length ; i++ ) 
            {
                try
                {
                    // NTS must be tested before NT, since every NTS line also starts with "NT" and
                    // would otherwise be checked against the NT value.
                    if ( lines[ i ].StartsWith( "NTS" ) )
                    {
                        if ( ( strValue = this.GetValue( lines[ i ], ":" ) ) == "ssdp:alive" ) 
                        {
                            nRes |= 0x80;
                        }
                    }
                    else if ( lines[ i ].StartsWith( "NT" ) )
                    {
                        if ( ( strValue = this.GetValue( lines[ i ], ":" ) ) == "upnp:com.draderio.device.reader" ) 
                        {
                            nRes |= 0x40;
                        }
                    } 
                    else if ( lines[ i ].StartsWith( "EXT" ) )
                    {
                        int nStat = -1;
                        strValue = this.GetValue( lines[ i ], ":" );

                        if ( ( nStat = strValue.IndexOf( "/" ) ) >= 0 )
                        {
                            strAddr = strValue.Substring( 0, nStat );
                            nRes |= 0x01;
                            strValue = strValue.Substring( nStat + 1 );

                            if ( ( nStat = strValue.IndexOf( ":" ) ) >= 0 ) 
                            {
                                strMac = strValue.Substring( 0, nStat );
                                nRes |= 0x02;
                                nPort = int.Parse( strValue.Substring( nStat + 1 ) );
                                nRes |= 0x04;
                            }
                        }
                    }
                    else if ( lines[ i ].StartsWith( "USN" ) )
                    {
                        strValue = this.GetValue( lines[ i ], ":" );
                        string[] arrSN = Regex.Split( strValue, "::" );

                        if ( arrSN.Length != 2 ) 
                        {
                            continue;
                        }

                        foreach ( string usn in arrSN ) 
                        {
                            if ( usn.StartsWith( "deviceType" ) ) 
                            {
                                strValue = this.GetValue( usn, ":" ).Replace( "\"", "" );
                                nRes |= 0x08;
                            } 
                            else if ( usn.StartsWith( "urn" ) ) 
                            {
                                strValue = this.GetValue( usn, ":" );
                                int nStat = -1;

                                if ( ( nStat = strValue.IndexOf( "/" ) ) >= 0 ) 
                                {
                                    strRootURN = strValue.Substring( 0, nStat );
                                    nRes |= 0x10;
                                    strDeviceURN = strValue.Substring( nStat + 1 );
                                    nRes |= 0x20;
                                }
                            }
                        }
                    }
                }
                catch ( Exception ) {
                }

            }

            // A notification whose NTS is anything but "ssdp:alive" leaves 0x80 clear and is never
            // reported.
            if ( ( nRes & 0xFF ) == 0xFF ) 
            {
                if ( this.FindDevice != null ) 
                {
                    FindDevice( this, new FindDeviceEventArgs( strRootURN, strAddr, nPort, strMac, strDeviceURN ) );
                }
            }

            ATLog.i( TAG, ATLog.L2, "INFO. ParseSSDPNotify({0})", lines.Length );
        }

        /// <summary>
        /// Returns the trimmed text after the first occurrence of token, or "" with an error log
        /// when token is absent; e.g. ("ST: x", ":") gives "x" and ("HTTP/1.1 200 OK", " ") gives
        /// "200 OK".
        /// </summary>
        private string GetValue( string msg, string token )
        {
            string strValue = string.Empty;

            int index = msg.IndexOf( token );
            if ( index < 0 ) 
            {
                ATLog.e( TAG, "ERROR. GetValue([{0}], [{1}]) - Failed to not found token", msg, token );
                return "";
            }

            strValue = msg.Substring( index + token.Length ).Trim();
            ATLog.i( TAG, ATLog.L2, "INFO. GetValue([{0}], [{1}]) - [{2}]", msg, token, strValue );
            return strValue;
        }
    }
}
