/*
 * Tests for the reader library, run serially because they share the static Version state and the
 * loopback helpers. Network tests use Connect to play the reader over a loopback socket: it
 * accepts the transport's connection, checks its LOGIN request and sends a chosen reply. Transport
 * states are gathered by StateLog into a BlockingCollectionLog, whose WaitFor tests use to block
 * until a state appears. The remaining tests call the queue, number conversion, version, response
 * and enum helpers directly and check their results.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.draderio.lib.atx88.protocol;
using com.draderio.lib.util.control;
using com.draderio.lib.protocol;
using com.draderio.lib.reader.protocol;
using com.draderio.lib.transport;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util.collections;
using com.draderio.lib.util.converts;
using com.draderio.lib.util.wifi;
using Xunit;
using Version = com.draderio.lib.util.Version;

// The reader stand-ins, the fixed facade port 3000 and the static Version state are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    public class CoreTests
    {
        /// <summary>
        /// Records every state the transport reports, in order, so a test can wait for one state or
        /// check that one never appeared.
        /// </summary>
        class StateLog : ATransport.IConnectStateEventListener
        {
            public readonly BlockingCollectionLog<ConnectState> States = new BlockingCollectionLog<ConnectState>();
            public void onStateChanged(ConnectState state, object objs) { States.Add(state); }
        }

        // The test plays the reader: it answers the LOGIN, then speaks session-framed data.
        static (ATransportNetwork, StateLog, TcpClient) Connect(string reply, bool reconnect = false)
        {
            // Port 0 lets the system choose a free port, and the transport is given that port from
            // LocalEndpoint, so tests never need a fixed one.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var transport = new ATransportNetwork(DeviceType.AT388, "test", "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, reconnect);
            var log = new StateLog();
            transport.setStateListener(log);
            transport.connect();
            // Accept blocks until the connect() call above dials in; the listener then stops, so
            // only this one connection is taken.
            TcpClient peer = listener.AcceptTcpClient();
            listener.Stop();
            byte[] buf = new byte[1024];
            // A single Read is assumed to return the whole LOGIN request; only its start, up to
            // "SESSION:", is checked.
            string login = Encoding.UTF8.GetString(buf, 0, peer.GetStream().Read(buf, 0, buf.Length));
            Assert.StartsWith("LOGIN *HTTP/1.1\r\nSESSION:", login);
            // The caller's reply decides the outcome: a 200 status with a SESSION value accepts
            // the login, anything else tests refusal.
            byte[] answer = Encoding.ASCII.GetBytes(reply);
            peer.GetStream().Write(answer, 0, answer.Length);
            return (transport, log, peer);
        }

        [Fact]
        public void NetworkTransportLogsInAndExchangesFrames()
        {
            var (transport, log, peer) = Connect("HTTP/1.1 200 OK\r\nSESSION:A1B2C3D4E5F6\r\n");
            Assert.True(log.States.WaitFor(ConnectState.Connected));
            NetworkStream s = peer.GetStream();

            transport.write(Encoding.ASCII.GetBytes("~rv\r\n"));
            byte[] frame = new byte[13];
            int n = 0;
            while (n < frame.Length) n += s.Read(frame, n, frame.Length - n);
            // The 8-byte header is the six session bytes from the login reply's SESSION hex
            // (A1B2C3D4E5F6 gives A1 B2 C3 D4 E5 F6), then the payload length low byte first:
            // "~rv\r\n" is 5 bytes, so 5, 0, and 8 + 5 = 13.
            Assert.Equal(new byte[] { 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6, 5, 0 }, frame.Take(8).ToArray());
            Assert.Equal("~rv\r\n", Encoding.ASCII.GetString(frame, 8, 5));

            // a reply split across two writes still arrives whole
            byte[] reply = new byte[] { 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6, 4, 0 }.Concat(Encoding.ASCII.GetBytes("~Rv0")).ToArray();
            // The pause between the two writes makes the header likely to arrive in pieces, so
            // read must join them; it returns only the 4 payload bytes, without the header.
            s.Write(reply, 0, 5);
            Thread.Sleep(50);
            s.Write(reply, 5, reply.Length - 5);
            byte[] got = new byte[4];
            Assert.Equal(4, transport.read(got, 0, 4, 3000));
            Assert.Equal("~Rv0", Encoding.ASCII.GetString(got));

            transport.disconnect();
            Assert.True(log.States.WaitFor(ConnectState.Disconnected));
            peer.Close();
        }

        class Frames : IProtocolEventListener
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
            /// <summary>
            /// Each event is recorded as its sub code as a character followed by its data, so a
            /// barcode line "~eCabc" is expected as "Cabc".
            /// </summary>
            public void onEvent(int cmd, int sub, byte[] data) => Lines.Add((char)sub + Encoding.ASCII.GetString(data));
        }

        // A reply too short for its result code is dropped; a barcode ends at the nearest next frame.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ReaderProtocolsSkipShortRepliesAndCutBarcodesAtTheNextFrame(bool att739)
        {
            var (transport, log, peer) = Connect("HTTP/1.1 200 OK\r\nSESSION:A1B2C3D4E5F6\r\n");
            Assert.True(log.States.WaitFor(ConnectState.Connected));
            var frames = new Frames();
            // The same payload runs through both protocol classes, one per theory case.
            ATProtocol protocol = att739 ? (ATProtocol)new ATProtocolATT739(transport, frames) : new ATProtocolATx88(transport, frames);
            protocol.start();
            // "~Rv12" carries only two characters where a four-character result code is expected;
            // the three events are expected in order, with each barcode ending at its own line.
            byte[] text = Encoding.ASCII.GetBytes("~Rv12\r\n~eCabc\r\n~eT3000\r\n~eCdef\r\n~As0000\r\n");
            // The payload is under 256 bytes, so its length fits the low byte and the high byte is
            // 0.
            byte[] frame = new byte[] { 0xA1, 0xB2, 0xC3, 0xD4, 0xE5, 0xF6, (byte)text.Length, 0 }.Concat(text).ToArray();
            peer.GetStream().Write(frame, 0, frame.Length);
            foreach (string expected in new[] { "Cabc", "T3000", "Cdef" })
            {
                Assert.True(frames.Lines.TryTake(out string line, 5000), "no event");
                Assert.Equal(expected, line);
            }
            protocol.stop();
            transport.disconnect();
            peer.Close();
        }

        [Fact]
        public void NetworkTransportDisconnectCancelsThePendingReconnect()
        {
            var (transport, log, peer) = Connect("HTTP/1.1 200 OK\r\nSESSION:A1B2C3D4E5F6\r\n", true);
            Assert.True(log.States.WaitFor(ConnectState.Connected));
            // Closing the peer drops the link while reconnect is on; the sleep gives the transport
            // time to notice.
            peer.Close(); // the link drops and a reconnect is planned
            Thread.Sleep(500);
            transport.disconnect();
            // The state is read right after disconnect() without waiting, so disconnect must leave
            // Disconnected in place at once.
            Assert.Equal(ConnectState.Disconnected, transport.getState());
        }

        [Fact]
        public void NetworkTransportRefusedLoginEndsDisconnected()
        {
            var (transport, log, peer) = Connect("HTTP/1.1 401 Unauthorized\r\n");
            Assert.True(log.States.WaitFor(ConnectState.Disconnected));
            // Items is a snapshot of the whole history, so this fails even if Connected was
            // reported only briefly.
            Assert.DoesNotContain(ConnectState.Connected, log.States.Items);
            peer.Close();
        }

        [Fact]
        public void FinderReportsNotifyAlive()
        {
            // The NOTIFY is sent to the host's first IPv4 address rather than loopback; First
            // throws if the machine has none.
            IPAddress host = Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork);
            var finder = new Finder();
            Finder.FindDeviceEventArgs found = null;
            var done = new ManualResetEvent(false);
            finder.FindDevice += (o, e) => { found = e; done.Set(); };
            finder.Create();
            try
            {
                // The test expects the name from USN between "urn:" and the slash, and from EXT
                // the address before the slash, the MAC between slash and colon, and the port
                // after the colon.
                string notify = "NOTIFY *HTTP/1.1\r\nNTS: ssdp:alive\r\nNT: upnp:com.draderio.device.reader\r\n" +
                    "EXT: 192.0.2.50/001122334455:3000\r\nUSN: deviceType:reader::urn:AT388-0001/devpart\r\n";
                using (var udp = new UdpClient())
                {
                    byte[] data = Encoding.UTF8.GetBytes(notify);
                    udp.Send(data, data.Length, new IPEndPoint(host, 3400));
                }
                Assert.True(done.WaitOne(5000));
                Assert.Equal("AT388-0001", found.Name);
                Assert.Equal("192.0.2.50", found.Address);
                Assert.Equal(3000, found.Port);
                Assert.Equal("001122334455", found.Mac);
            }
            finally { finder.Destroy(); }
        }

        [Theory]
        [InlineData("USB Serial Port (COM12)", "COM12")]
        [InlineData("Bluetooth link", "")]
        public void SerialPortNameFromDeviceName(string name, string port)
        {
            // A name with "(COMn)" yields the text in the parentheses; a name without it yields an
            // empty string.
            Assert.Equal(port, SerialPortNameManager.GetSerialPortName(name));
        }

        [Fact]
        public void ByteQueueWrapsAroundAndFinds()
        {
            var q = new ByteQueue();
            int size = q.getQueueSize();
            // With size S, enqueuing S-10 bytes and then dequeuing S-20 leaves 10 bytes starting
            // at position S-20.
            q.enqueue(new byte[size - 10]);
            q.dequeue(new byte[size - 20]);
            // The 15 new bytes start at position S-10 and wrap to the array start, so the logical
            // size is 10 + 15 = 25.
            q.enqueue(Encoding.ASCII.GetBytes("abc~Rv0000\r\nxyz"));   // runs over the array end
            Assert.Equal(25, q.getSize());
            int cr = q.findKey('\r');
            // The "\r" is character 10 of the new text, after 10 old bytes, so it is logical byte
            // 20 from the front.
            Assert.Equal(q.getPos(q.getFront() + 20), cr);
            // a search that starts past the array end stops at the tail, not in stale bytes
            Assert.Equal(-1, q.findKey(q.getPos(cr + 1), '~'));
            // The "~" of "~Rv" is character 3 of the text, so logical byte 13.
            Assert.Equal(q.getPos(q.getFront() + 13), q.findPattern(Encoding.ASCII.GetBytes("~Rv")));
            byte[] all = new byte[25];
            Assert.Equal(25, q.dequeue(all));
            Assert.Equal("abc~Rv0000\r\nxyz", Encoding.ASCII.GetString(all, 10, 15));
            Assert.Equal(0, q.getSize());
        }

        [Fact]
        public void BitConvertReadsAndWritesAsciiNumbers()
        {
            // Without a base the digits are read as decimal; base 16 reads "F004" as hex.
            Assert.Equal(1234, BitConvert.toInteger(Encoding.ASCII.GetBytes("1234")));
            Assert.Equal(0xF004, BitConvert.toInteger(Encoding.ASCII.GetBytes("F004"), 16));
            // toBytes writes numbers as ASCII text, so -62 round-trips as "-62" and true becomes
            // "1"; an empty string gives null.
            Assert.Equal("-62", BitConvert.toString(BitConvert.toBytes(-62)));
            Assert.Equal("1", BitConvert.toString(BitConvert.toBytes(true)));
            Assert.Null(BitConvert.toBytes(""));
        }

        [Theory]
        [InlineData("bd-2.2.1.7", DeviceType.AT388, "AT388Reader", true)]
        [InlineData("df-1.0.3", DeviceType.AT188N, "AT388Reader", false)]
        [InlineData("dt-1.2.3.4", DeviceType.ATD100, "ATD100Reader", true)]
        [InlineData("v5.1.2.0", DeviceType.ATT739, "ATT739Reader", true)]
        public void VersionPrefixGivesDeviceType(string version, DeviceType type, string reader, bool valid)
        {
            // setVersion replaces static state, so each case overwrites the previous one; the
            // prefix picks the device type, and a type may be rejected for a reader name.
            Version.setVersion(version);
            Assert.Equal(type, Version.getDeviceType());
            Assert.Equal(valid, Version.isValidDevice(reader));
        }

        [Fact]
        public void VersionComparesPackedNumbers()
        {
            Version.setVersion("v5.1.2.0");
            Assert.Equal(0x05010200, Version.getFullVersion());
            Version.setVersion("ats2-5.1.2.0");
            Assert.True(Version.IsSupportLifePercentage);
            Version.setVersion("ats-5.1.1.10");
            Assert.True(Version.IsSupportLifePercentage);
            Version.setVersion("ats-5.1.1.9");
            Assert.False(Version.IsSupportLifePercentage);
            Version.setVersion("bd-2.2.1.6");
            Assert.False(Version.IsSupportFrequency);
        }

        [Fact]
        public void ResponseSplitsCodeAndData()
        {
            // The first four characters are the result code and the rest is the data.
            var ok = new Response(Encoding.ASCII.GetBytes("0000bd-2.2.1.6"));
            Assert.Equal(ResultCode.NoError, ok.getCode());
            Assert.Equal("bd-2.2.1.6", Encoding.ASCII.GetString(ok.getData()));
            Assert.Equal(ResultCode.InvalidPassword, new Response(Encoding.ASCII.GetBytes("F004")).getCode());
            // ToString prints the code, then the data bytes in hex: "bd" is 62 64.
            Assert.Equal("0000, [62 64 2D 32 2E 32 2E 31 2E 36]", ok.ToString());
            // Two characters are too few for a four-character code, so reading the code throws.
            Assert.ThrowsAny<Exception>(() => Response.getResultCode(Encoding.ASCII.GetBytes("00")));
        }

        [Fact]
        public void EnumExtensionMapsCodesAndText()
        {
            // valueOf maps 0x12 to AT388 and getCode maps it back; toString gives display text.
            Assert.Equal(DeviceType.AT388, EnumExtension.valueOf(typeof(DeviceType), 0x12));
            Assert.Equal("RF Prisma", DeviceType.RFPrisma.toString());
            Assert.Equal(0x12, DeviceType.AT388.getCode());
        }
    }

    // A small thread-safe record of values with a wait for one of them.
    public class BlockingCollectionLog<T>
    {
        readonly System.Collections.Generic.List<T> items = new System.Collections.Generic.List<T>();
        /// <summary>
        /// Returns a copy taken under the lock, so callers never see the list while Add changes it.
        /// </summary>
        public T[] Items { get { lock (items) return items.ToArray(); } }
        /// <summary>
        /// PulseAll wakes every WaitFor caller, since each may be waiting for a different value.
        /// </summary>
        public void Add(T v) { lock (items) { items.Add(v); Monitor.PulseAll(items); } }
        public bool WaitFor(T v, int ms = 5000)
        {
            // The deadline is fixed once, so repeated wakeups do not extend the total wait.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            lock (items)
            {
                // Contains searches the whole history, so a value added before WaitFor was called
                // is found at once.
                while (!items.Contains(v))
                    if (!Monitor.Wait(items, Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds)) && DateTime.Now >= end) return false;
                return true;
            }
        }
    }
}
