/*
 * Spreads one multicast endpoint over one UdpClient per local IPv4 address, all bound to the same
 * port. Each setting, group join or drop, send and close is applied to every socket in turn.
 * Create starts an asynchronous receive on each socket. Each completed receive decodes the
 * datagram as UTF-8, raises Receive, and re-arms itself on the same socket until that socket fails
 * or is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.util.wifi
{
    internal sealed class MultiUdpClient
    {
        /// <summary>
        /// Can be empty if no IPv4 address could be bound; then every loop below does nothing.
        /// </summary>
        private List<UdpClient> m_lstClients;
        private AsyncCallback m_fnEndReceive;
        private readonly string TAG = typeof( MultiUdpClient ).Name;

        public MultiUdpClient( int port ) 
        {
            UdpClient client = null;
            // Addresses come from resolving this machine's host name; IPv6 and other address
            // families are skipped.
            IPHostEntry iph = Dns.GetHostEntry(Dns.GetHostName());
            this.m_lstClients = new List<UdpClient>();

            for ( var i = 0 ; i < iph.AddressList.Length ; i++ ) 
            {
                if ( iph.AddressList[ i ].AddressFamily == AddressFamily.InterNetwork ) 
                {
                    try 
                    {
                        client = new UdpClient( new IPEndPoint( iph.AddressList[ i ], port ) );
                        this.m_lstClients.Add( client );
                        ATLog.i( TAG, ATLog.L3, "ADD. UdpClient [{0}]", client.Client.LocalEndPoint );
                    } 
                    catch ( Exception e ) 
                    {
                        // A bind failure on one address, such as the port being in use, is logged
                        // and that address is left out, so construction still succeeds.
                        ATLog.e( TAG, e, "ERROR. UdpClient [{0}:{1}] - Failed to allocate multicast socket", iph.AddressList[ i ], port );
                    }
                }
            }

            // One delegate instance is reused for every BeginReceive on every socket; the socket
            // itself travels as the async state.
            this.m_fnEndReceive = new AsyncCallback( this.EndReceive );
            ATLog.i( TAG, ATLog.L2, "INFO. $MultiUdpClient({0})", port );
        }

        public bool MulticastLoopback 
        {
            get 
            {
                // Reports true only when every socket has loopback on, and also true for an empty
                // list.
                bool ret = true;

                foreach ( UdpClient client in this.m_lstClients ) 
                {
                    ret &= client.MulticastLoopback;
                }

                return ret;
            }

            set
            {
                foreach ( UdpClient client in this.m_lstClients ) 
                {
                    client.MulticastLoopback = value;
                }
            }
        }

        public short Ttl
        {
            get 
            {
                // Reports the highest Ttl among the sockets, or 0 when there are none.
                short ttl = 0;

                foreach ( UdpClient client in this.m_lstClients ) 
                {
                    if ( ttl < client.Ttl ) 
                    {
                        ttl = client.Ttl;
                    }
                }

                return ttl;
            }

            set 
            {
                foreach ( UdpClient client in this.m_lstClients ) 
                {
                    client.Ttl = value;
                }

            }
        }

        public sealed class ReceiveEventArgs : EventArgs
        {
            private string m_strMsg;
            private IPEndPoint m_EndPoint;

            public ReceiveEventArgs( string msg, IPEndPoint endPoint )
            {
                this.m_strMsg = msg;
                this.m_EndPoint = endPoint;
            }

            public string Message
            {
                get 
                {
                    return this.m_strMsg;
                }
            }

            public IPEndPoint EndPoint
            {
                get 
                {
                    return this.m_EndPoint;
                }
            }

            public sealed override string ToString()
            {
                // Readable one-line form: CR is removed and LF becomes ".", so "A\r\nB" prints as
                // "A.B".
                return string.Format( "[{0}], [{1}]", m_EndPoint, m_strMsg.Replace( "\r", "" ).Replace( "\n", "." ) );
            }
        }


        public event EventHandler<ReceiveEventArgs> Receive;


        /// <summary>
        /// Closing the sockets also completes their pending receives, whose EndReceive then throws,
        /// which stops the re-arm loop.
        /// </summary>
        public void Close() 
        {
            foreach ( UdpClient client in this.m_lstClients )
            {
                client.Close();
            }

            ATLog.i( TAG, ATLog.L2, "INFO. Close()");
        }

        public void JoinMulticastGroup( IPAddress multicastAddr )
        {
            foreach ( UdpClient client in this.m_lstClients ) 
            {
                client.JoinMulticastGroup( multicastAddr );
            }

            ATLog.i( TAG, ATLog.L2, "INFO. JoinMulticastGroup([{0}])", multicastAddr );
        }

        public void DropMulticastGroup( IPAddress multicastAddr )
        {
            foreach ( UdpClient client in this.m_lstClients ) 
            {
                client.DropMulticastGroup( multicastAddr );
            }

            ATLog.i( TAG, ATLog.L2, "INFO. DropMulticastGroup([{0}])", multicastAddr );
        }

        public int Send( string msg, IPEndPoint endPoint )
        {
            int ret = 0;
            byte[] bytes = Encoding.UTF8.GetBytes( msg );

            foreach ( UdpClient client in this.m_lstClients ) 
            {
                // ret keeps only the byte count of the last socket's send and stays 0 with no
                // sockets; exceptions from a send are not caught here.
                ret = client.Send( bytes, bytes.Length, endPoint );
            }

            ATLog.i( TAG, ATLog.L2, "SEND. {0}\r\n{1}", endPoint, msg );

            return ret;
        }

        public void Create()
        {
            foreach ( UdpClient client in this.m_lstClients ) 
            {
                try 
                {
                    // The socket is passed as state so EndReceive knows which one completed and
                    // which one to re-arm; a failure here is logged and the other sockets still
                    // start.
                    client.BeginReceive( this.m_fnEndReceive, client );
                } 
                catch ( Exception e ) 
                {
                    ATLog.e( TAG, e, "ERROR. Create() - Failed to begin receive" );
                }
            }

            ATLog.i( TAG, ATLog.L2, "INFO. Create()");
        }

        private void EndReceive( IAsyncResult ar )
        {
            UdpClient client = ( UdpClient ) ar.AsyncState;

            try
            {
                IPEndPoint endPoint = null;
            
                // endPoint receives the sender's address.
                byte[] bytes = client.EndReceive( ar, ref endPoint );

                // Empty datagrams, and datagrams that arrive with no Receive subscriber, are
                // dropped, but the socket is still re-armed below.
                if ( bytes != null && bytes.Length > 0 && this.Receive != null ) 
                {
                    string strMsg = Encoding.UTF8.GetString( bytes ); 
                    ATLog.i( TAG, ATLog.L2, "RECV. {0}\r\n{1}", endPoint, strMsg );           
                    // Handler errors are caught separately so that a failing subscriber cannot end
                    // this socket's receive loop.
                    try
                    {
                        this.Receive( this, new ReceiveEventArgs( strMsg, endPoint ) );
                    }
                    catch ( Exception ex )
                    {
                        ATLog.e( TAG, ex, "ERROR. EndReceive() - Receive handler failed" );
                    }
                }

            } 
            catch ( Exception e ) 
            {
                ATLog.e( TAG, e, "ERROR. EndReceive() - Failed to receive data" );
                // Returning here without re-arming is what ends the loop once the socket is closed
                // or has failed.
                return;
            }

            try 
            {
                // Re-arming only after the handler returns means each socket runs at most one
                // receive and one Receive call at a time.
                client.BeginReceive( this.m_fnEndReceive, client );
            } 
            catch ( Exception e ) 
            {
                ATLog.e( TAG, e, "ERROR. EndReceive() - Failed to restart receive" );
            }
        }
    }
}
