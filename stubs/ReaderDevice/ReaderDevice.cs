// Stand-in reader device (test double, not the product). A small TCP server on 127.0.0.1 that
// plays a reader for the library's network transport: it answers the LOGIN with a session, then
// speaks frames of 6 session bytes + little-endian uint16 length + payload (empty frames are
// echoed as keep-alive). Inside the payloads run the "~ cmd sub data CR LF" requests; replies are
// "~ CMD sub <4 hex result code> data CR LF". All state (parameters, tags, barcode) is in memory.
// This file: state, transport, request dispatch, device parameters, debug, barcode, unasked
// events and the UDP NOTIFY. ReaderDevice.Uhf.cs: UHF inventory and tag access.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace stubs
{
    public partial class ReaderDevice
    {
        // Firmware version; the prefix picks the model ("bd-" AT388, "df-" AT188N, "dt-" ATD100).
        public string Version { get; set; } = "bd-2.2.1.6";
        // Module codes, sent as hex text in reply to "config <name>=?".
        public string UhfModule { get; set; } = "01";
        public string HfModule { get; set; } = "0";
        public string Br2dModule { get; set; } = "0B";
        public string Br1dModule { get; set; } = "0";
        // Battery level 0-4 (~re) and percent (~r_).
        public int Battery { get; set; } = 4;
        /// <summary>
        /// Battery level and percent stay at whatever is set here and never drain or change on
        /// their own, unlike the battery of a real reader.
        /// </summary>
        public int BatteryPercent { get; set; } = 100;
        public string SerialNumber { get; set; } = "STANDIN00001";
        public string UhfVersion { get; set; } = "UHF stand-in 1.0";
        public string BarcodeVersion { get; set; } = "Barcode stand-in 1.0";
        public string BleVersion { get; set; } = "BLE stand-in 1.0";
        // Sent on decode: 2 hex digits of code type, then the data (SSI "03B0123456789").
        public string Barcode { get; set; } = "03B0123456789";
        // Login password to demand; null accepts any.
        public string Password { get; set; }
        public string Mac { get; set; } = "02:00:00:00:00:01";
        public List<Tag> Tags { get; set; } = new List<Tag>();
        // EPCs kept by "save stored data" and sent by "load stored data".
        public List<string> StoredTags { get; set; } = new List<string>();
        // Frequency of each channel slot in Hz.
        public List<int> Frequencies { get; set; } = new List<int> { 917300000, 917900000, 918500000, 919100000, 919700000, 920300000 };
        // Get/set values by sub ("p"), select masks by sub + index ("E0", "M1"), extension
        // values by "&" + key ("&notmode").
        public Dictionary<string, string> Params { get; } = new Dictionary<string, string>();
        // EPC masks, each "offset,length,pattern".
        public List<string> EpcMasks { get; } = new List<string>();
        // Barcode engine parameters: SSI by hex code ("F024") with a decimal value, SPC by command.
        public Dictionary<string, string> BarcodeParams { get; } = new Dictionary<string, string>();
        public int Port { get; private set; }
        public bool Verbose { get; set; }

        readonly object sync = new object();
        readonly object sendLock = new object();
        TcpListener listener;
        TcpClient client;
        NetworkStream stream;
        byte[] session;
        volatile bool running;
        bool decoding;
        string notifyTarget;

        public ReaderDevice()
        {
            SetDefaults();
        }

        public void SetDefaults()
        {
            lock (sync)
            {
                Params.Clear();
                EpcMasks.Clear();
                // Device: buzzer, key action, auto-off, display-off, operation mode, stored mode,
                // auto save, register, barcode power, barcode state, remote mode, comm type.
                Put("b", "1"); Put("k", "0"); Put("t", "0"); Put("y", "0"); Put("o", "0");
                Put("I", "0"); Put("J", "0"); Put("j", "0"); Put("R", "1"); Put("x", "0");
                Put("h", "0"); Put("#", "0");
                // UHF: power range and power, continuous, access password, region (0 Korea),
                // report RSSI, operation time, inventory and idle time, report mode, algorithm,
                // Q start/min/max, select flag, session, flag, link profiles, CW delay, tag
                // limit, EPC mask match mode, used channel slots.
                Put("a", "0,300"); Put("p", "300"); Put("c", "0"); Put("w", ""); Put("g", "0");
                Put("8", "0"); Put("i", "0"); Put("2", "400"); Put("0", "100"); Put("m", "0");
                Put("G", "1"); Put("Q", "4"); Put("N", "0"); Put("X", "15"); Put("U", "0");
                Put("s", "0"); Put("f", "0"); Put("4", "1"); Put("5", "1"); Put("6", "0");
                Put("l", "0"); Put("u", "0");
                Put("L", ((1L << Frequencies.Count) - 1).ToString("X"));
            }
        }

        void Put(string key, string value)
        {
            Params[key] = value;
        }

        string Param(string key, string otherwise)
        {
            string value;
            return Params.TryGetValue(key, out value) ? value : otherwise;
        }

        //-----------------------------------------------------------------------------------
        // Start / stop and the transport
        //-----------------------------------------------------------------------------------

        // Port 0 takes a free port; Port tells which.
        public void Start(int port)
        {
            // Listens on the loopback address only, so only programs on the same machine can
            // connect, unlike a networked reader, which is reached at its own network address.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            Thread t = new Thread(AcceptLoop);
            t.IsBackground = true;
            t.Start();
        }

        public void Stop()
        {
            running = false;
            notifyTarget = null;
            lock (sync)
            {
                StopInventory();
                decoding = false;
            }
            try { listener?.Stop(); } catch (Exception) { }
            lock (sendLock)
            {
                try { client?.Close(); } catch (Exception) { }
                client = null;
                stream = null;
            }
        }

        void AcceptLoop()
        {
            while (running)
            {
                TcpClient c;
                try
                {
                    c = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                Thread t = new Thread(() => Serve(c));
                t.IsBackground = true;
                t.Start();
            }
        }

        void Serve(TcpClient c)
        {
            try
            {
                c.NoDelay = true;
                NetworkStream s = c.GetStream();
                byte[] sess = Login(s);
                if (sess == null)
                    return;
                // One host at a time: a new login replaces the previous connection.
                lock (sendLock)
                {
                    try { client?.Close(); } catch (Exception) { }
                    client = c;
                    stream = s;
                    session = sess;
                }
                Log("connected, session " + Hex(sess));
                ReadFrames(s, sess);
            }
            catch (Exception e)
            {
                if (running)
                    Log("connection ended: " + e.Message);
            }
            finally
            {
                c.Close();
                lock (sendLock)
                {
                    if (client == c)
                    {
                        client = null;
                        stream = null;
                    }
                }
            }
        }

        // Reads "LOGIN *HTTP/1.1\r\nSESSION:<12 hex>/<mac>\r\nPASSWORD:<pwd>\r\n" and answers in one
        // send with the client's session (or a fresh one when it sent none that is usable).
        byte[] Login(NetworkStream s)
        {
            StringBuilder text = new StringBuilder();
            byte[] buf = new byte[1024];
            while (true)
            {
                int n = s.Read(buf, 0, buf.Length);
                if (n <= 0)
                    return null;
                text.Append(Encoding.UTF8.GetString(buf, 0, n));
                string t = text.ToString();
                int p = t.IndexOf("PASSWORD:");
                if (p >= 0 && t.IndexOf("\r\n", p) >= 0)
                    break;
                if (t.Length > 4096)
                    return null;
            }
            Log("<- " + Show(text.ToString()));

            byte[] sess = null;
            string password = "";
            foreach (string line in text.ToString().Split(new string[] { "\r\n" }, StringSplitOptions.None))
            {
                if (line.StartsWith("SESSION:"))
                    sess = ParseSession(line.Substring(8).Split('/')[0].Trim());
                else if (line.StartsWith("PASSWORD:"))
                    password = line.Substring(9);
            }
            if (sess == null)
            {
                sess = new byte[6];
                new Random().NextBytes(sess);
            }

            string reply;
            if (Password != null && password != Password)
                reply = "HTTP/1.1 401 Unauthorized\r\n";
            else
                reply = "HTTP/1.1 200 OK\r\nSESSION:" + Hex(sess) + "\r\n";
            byte[] bytes = Encoding.ASCII.GetBytes(reply);
            s.Write(bytes, 0, bytes.Length);
            Log("-> " + Show(reply));
            return reply.Contains(" 200 ") ? sess : null;
        }

        static byte[] ParseSession(string hex)
        {
            if (hex.Length != 12)
                return null;
            byte[] b = new byte[6];
            for (int i = 0; i < 6; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out b[i]))
                    return null;
            }
            return b;
        }

        // Frames may be split across reads or several may come in one read. The payloads form
        // one byte stream of requests, which may also be split or joined.
        void ReadFrames(NetworkStream s, byte[] sess)
        {
            List<byte> frames = new List<byte>();
            List<byte> requests = new List<byte>();
            byte[] chunk = new byte[4096];
            while (running)
            {
                int n = s.Read(chunk, 0, chunk.Length);
                if (n <= 0)
                    break;
                for (int i = 0; i < n; i++)
                    frames.Add(chunk[i]);

                while (frames.Count >= 8)
                {
                    if (!StartsWith(frames, sess))
                    {
                        frames.RemoveAt(0);    // not a frame start: skip to resynchronize
                        continue;
                    }
                    int length = frames[6] | (frames[7] << 8);
                    if (frames.Count < 8 + length)
                        break;
                    byte[] payload = frames.GetRange(8, length).ToArray();
                    frames.RemoveRange(0, 8 + length);
                    if (length == 0)
                    {
                        SendFrame(payload);     // keep-alive: echo it
                        continue;
                    }
                    requests.AddRange(payload);
                    HandleRequests(requests);
                }
            }
        }

        static bool StartsWith(List<byte> buf, byte[] prefix)
        {
            for (int i = 0; i < prefix.Length; i++)
            {
                if (buf[i] != prefix[i])
                    return false;
            }
            return true;
        }

        void SendFrame(byte[] payload)
        {
            lock (sendLock)
            {
                if (stream == null)
                    return;
                byte[] frame = new byte[8 + payload.Length];
                Array.Copy(session, frame, 6);
                frame[6] = (byte)(payload.Length & 0xFF);
                frame[7] = (byte)(payload.Length >> 8);
                Array.Copy(payload, 0, frame, 8, payload.Length);
                try
                {
                    stream.Write(frame, 0, frame.Length);
                }
                catch (Exception e)
                {
                    Log("send failed: " + e.Message);
                }
            }
        }

        // Sends text as one frame; every device write ends in CR LF.
        void Send(string text)
        {
            if (!text.EndsWith("\r\n"))
                text += "\r\n";
            Log("-> " + Show(text));
            SendFrame(Encoding.UTF8.GetBytes(text));
        }

        void Reply(char cmd, char sub, string code, string data)
        {
            Send("~" + cmd + sub + code + data);
        }

        void Event(char sub, string data)
        {
            Send("~e" + sub + data);
        }

        //-----------------------------------------------------------------------------------
        // Requests
        //-----------------------------------------------------------------------------------

        // Takes every complete request off the front of buf. "~wH"/"~rH" carry a length byte
        // and that many bytes (which may hold CR LF) before their CR LF.
        void HandleRequests(List<byte> buf)
        {
            while (true)
            {
                int start = buf.IndexOf((byte)'~');
                if (start < 0)
                {
                    buf.Clear();
                    return;
                }
                buf.RemoveRange(0, start);
                if (buf.Count < 3)
                    return;

                char cmd = (char)buf[1];
                char sub = (char)buf[2];
                byte[] data;
                int end;
                if ((cmd == 'r' || cmd == 'w') && sub == 'H')
                {
                    if (buf.Count < 4 || buf.Count < 4 + buf[3] + 2)
                        return;
                    data = buf.GetRange(4, buf[3]).ToArray();
                    end = 4 + buf[3] + 2;
                }
                else
                {
                    int crlf = -1;
                    for (int i = 3; i + 1 < buf.Count; i++)
                    {
                        if (buf[i] == '\r' && buf[i + 1] == '\n')
                        {
                            crlf = i;
                            break;
                        }
                    }
                    if (crlf < 0)
                        return;
                    data = buf.GetRange(3, crlf - 3).ToArray();
                    end = crlf + 2;
                }
                buf.RemoveRange(0, end);

                try
                {
                    lock (sync)
                    {
                        Log("<- ~" + cmd + sub + Show(Encoding.UTF8.GetString(data)));
                        Handle(cmd, sub, data);
                    }
                }
                catch (Exception e)
                {
                    Log("request ~" + cmd + sub + " failed: " + e);
                }
            }
        }

        void Handle(char cmd, char sub, byte[] bytes)
        {
            string data = Encoding.UTF8.GetString(bytes);
            switch (cmd)
            {
                case 'r':
                    if (sub == 'H')
                        GetBarcodeParams(bytes);
                    else
                        Get(sub, data);
                    break;
                case 'w':
                    if (sub == 'H')
                    {
                        SetBarcodeParams(bytes);
                        Reply('W', 'H', "0000", "");
                    }
                    else
                        Set(sub, data);
                    break;
                case 'a':
                    DoAction(sub, data);
                    break;
                case 'd':
                    Debug(sub, data);
                    break;
                default:
                    break;    // "~xon" / "~xoff" flow control and anything unknown: no answer
            }
        }

        void Get(char sub, string data)
        {
            string key = sub.ToString();
            string value;
            switch (sub)
            {
                case 'v': value = Version; break;
                case 'S': value = SerialNumber; break;
                case 'e': value = Battery.ToString(); break;
                case '_': value = BatteryPercent.ToString(); break;
                // Until a value is written, the clock reads the host computer's current time. Once
                // "~wr" stores a value, that text is returned unchanged on every read and never
                // advances, unlike a real clock, which keeps counting after it is set.
                case 'r': value = Param("r", DateTime.Now.ToString("yyyyMMddHHmmss")); break;
                case 'C': value = StoredTags.Count.ToString(); break;
                case 'V': value = UhfVersion; break;
                case 'K': value = BarcodeVersion; break;
                case '9': value = ((1L << Frequencies.Count) - 1).ToString("X"); break;
                case 'D': value = EpcMasks.Count.ToString(); break;
                case 'F':
                    int slot = int.Parse(data.Trim());
                    if (slot < 0 || slot >= Frequencies.Count)
                    {
                        Reply('R', sub, "FFFB", "");
                        return;
                    }
                    value = Frequencies[slot].ToString("X");
                    break;
                case 'd':
                    int index = int.Parse(data.Trim());
                    if (index < 0 || index >= EpcMasks.Count)
                    {
                        Reply('R', sub, "FFFB", "");
                        return;
                    }
                    value = EpcMasks[index];
                    break;
                case '&':
                    value = data + "," + Param("&" + data, "0");
                    break;
                case 'E': case 'T': case 'A': case 'B': case 'O': case 'M':
                    string i = data.Trim();
                    value = i + "," + Param(key + i, sub == 'M' ? ",0" : sub == 'B' ? "1" : "0");
                    break;
                default:
                    value = Param(key, "0");
                    break;
            }
            Reply('R', sub, "0000", value);
        }

        void Set(char sub, string data)
        {
            switch (sub)
            {
                case 'v': case 'e': case '_': case 'C': case 'V': case 'K': case '9': case 'F': case 'a':
                    Reply('W', sub, "FFFD", "");    // read only
                    return;
                case 'S':
                    SerialNumber = data;
                    break;
                case 'D':
                    EpcMasks.Add(data);
                    break;
                case 'd':
                    if (data.Trim() == "0")
                        EpcMasks.Clear();       // "1" saves: nothing to do in memory
                    break;
                case '&':
                    string[] kv = data.Split(new char[] { ',' }, 2);
                    Params["&" + kv[0]] = kv.Length > 1 ? kv[1] : "0";
                    Reply('W', sub, "0000", kv[0]);
                    return;
                case 'E': case 'T': case 'A': case 'B': case 'O': case 'M':
                    string[] iv = data.Split(new char[] { ',' }, 2);
                    Params[sub + iv[0].Trim()] = iv.Length > 1 ? iv[1] : "";
                    break;
                default:
                    Params[sub.ToString()] = data;
                    break;
            }
            Reply('W', sub, "0000", "");
        }

        // "~dFactoryGetCrc", "~dgetIlogicF" (BLE version) and "~d<sub>config <name>=?".
        void Debug(char sub, string data)
        {
            if (data.StartsWith("config "))
            {
                string name = data.Substring(7).Replace("=?", "").Trim();
                string value = "0";
                if (name == "uhfrfid") value = UhfModule;
                else if (name == "hfrfid") value = HfModule;
                else if (name == "br2d") value = Br2dModule;
                else if (name == "br1d") value = Br1dModule;
                Reply('D', sub, "0000", value);
            }
            else if (sub == 'g')
                Reply('D', sub, "0000", BleVersion);
            else
                Reply('D', sub, "0000", "");
        }

        //-----------------------------------------------------------------------------------
        // Actions (UHF ones are in ReaderDevice.Uhf.cs)
        //-----------------------------------------------------------------------------------

        void DoAction(char sub, string data)
        {
            switch (sub)
            {
                case 'f':
                    Inventory();
                    break;
                case 'r': case 'w': case 'l': case 'p': case 'k':
                    Access(sub, data);
                    break;
                case 's':
                    // Answered only while something runs: the host answers a stop with a stop.
                    if (inventoryRunning || decoding)
                    {
                        StopInventory();
                        decoding = false;
                        Reply('A', 's', "0000", "");
                    }
                    break;
                case 'd':
                    Reply('A', 'd', "0000", "");
                    if (string.IsNullOrEmpty(Barcode))
                        decoding = true;       // nothing to read: decode until stopped
                    else
                        Send("~eC" + Barcode + "\r\n~As0000\r\n");
                    break;
                case 'L':
                    Reply('A', sub, "0000", "");
                    foreach (string epc in StoredTags.ToArray())
                        Event('F', epc);
                    Reply('A', 's', "0000", "");
                    break;
                case 'T':
                    StoredTags.Clear();
                    foreach (Tag tag in Tags.ToArray())
                    {
                        if (!tag.Killed)
                            StoredTags.Add(tag.EPC);
                    }
                    Reply('A', sub, "0000", "");
                    Reply('A', 's', "0000", "");
                    break;
                case 'D':
                    StoredTags.Clear();
                    Reply('A', sub, "0000", "");
                    Reply('A', 's', "0000", "");
                    break;
                case 'a':
                    SetDefaults();
                    Reply('A', sub, "0000", "");
                    Reply('A', 's', "0000", "");
                    break;
                case 'h': case 'b':
                    Reply('A', sub, "0000", "");
                    break;
                default:
                    Reply('A', sub, "FFFD", "");
                    break;
            }
        }

        //-----------------------------------------------------------------------------------
        // Barcode engine parameters ("~rH" / "~wH")
        //-----------------------------------------------------------------------------------

        static int ModuleCode(string hex)
        {
            int value;
            return int.TryParse((hex ?? "").Trim(), System.Globalization.NumberStyles.HexNumber, null, out value) ? value : 0;
        }

        // 0x0C (SPC engine) speaks text commands; the SSI engines take binary codes.
        bool IsSpc()
        {
            int module = ModuleCode(Br2dModule);
            if (module == 0)
                module = ModuleCode(Br1dModule);
            return module == 0x0C;
        }

        // SSI parameter codes are 1 byte, or F0/F1/F2 + 1 byte, or F4/F8 + 2 bytes.
        static int CodeLength(byte first)
        {
            if (first == 0xF0 || first == 0xF1 || first == 0xF2)
                return 2;
            if (first == 0xF4 || first == 0xF8)
                return 3;
            return 1;
        }

        // SSI: the request is a list of codes, the reply code + value per code (F4 codes carry a
        // 2-byte value). SPC: "CMD?;CMD?." gives "CMD<value>\x06;CMD<value>\x06.".
        void GetBarcodeParams(byte[] names)
        {
            List<byte> reply = new List<byte>();
            if (IsSpc())
            {
                string text = Encoding.ASCII.GetString(names);
                bool dot = text.EndsWith(".");
                List<string> parts = new List<string>();
                foreach (string entry in text.TrimEnd('.').Split(';'))
                {
                    string name = entry.TrimEnd('?');
                    if (name.Length > 0)
                        parts.Add(name + Param2(name, "1") + "\x06");
                }
                reply.AddRange(Encoding.ASCII.GetBytes(string.Join(";", parts) + (dot ? "." : "")));
            }
            else
            {
                for (int i = 0; i < names.Length; )
                {
                    int n = Math.Min(CodeLength(names[i]), names.Length - i);
                    byte[] code = new byte[n];
                    Array.Copy(names, i, code, 0, n);
                    i += n;
                    int value = int.Parse(Param2(Hex(code), "1"));
                    reply.AddRange(code);
                    if (code[0] == 0xF4)
                        reply.Add((byte)(value >> 8));
                    reply.Add((byte)value);
                }
            }

            // "~RH0000" + length byte + bytes + CR LF (the length byte is always there).
            List<byte> frame = new List<byte>(Encoding.ASCII.GetBytes("~RH0000"));
            frame.Add((byte)reply.Count);
            frame.AddRange(reply);
            frame.Add((byte)'\r');
            frame.Add((byte)'\n');
            Log("-> ~RH0000 [" + reply.Count + "] " + Hex(reply.ToArray()));
            SendFrame(frame.ToArray());
        }

        // SSI: code + value (2 bytes after F4 codes, else 1), repeated. SPC: "CMD<value>;CMD<value>"
        // (6-letter commands).
        void SetBarcodeParams(byte[] data)
        {
            if (IsSpc())
            {
                foreach (string entry in Encoding.ASCII.GetString(data).TrimEnd('.').Split(';'))
                {
                    if (entry.Length > 6)
                        BarcodeParams[entry.Substring(0, 6)] = entry.Substring(6);
                }
                return;
            }
            for (int i = 0; i < data.Length; )
            {
                int n = CodeLength(data[i]);
                int v = data[i] == 0xF4 ? 2 : 1;
                if (i + n + v > data.Length)
                    break;
                byte[] code = new byte[n];
                Array.Copy(data, i, code, 0, n);
                BarcodeParams[Hex(code)] = (v == 2 ? data[i + n] << 8 | data[i + n + 1] : data[i + n]).ToString();
                i += n + v;
            }
        }

        string Param2(string key, string otherwise)
        {
            string value;
            return BarcodeParams.TryGetValue(key, out value) ? value : otherwise;
        }

        //-----------------------------------------------------------------------------------
        // Unasked events
        //-----------------------------------------------------------------------------------

        // Trigger key: code '0', state 1 pressed / 0 released.
        public void SendKey()
        {
            SendKey(1);
        }

        public void SendKey(int state)
        {
            Event('B', "00000," + state);
        }

        public void SendMode(int mode)
        {
            lock (sync)
                Params["o"] = mode.ToString();
            Event('o', mode.ToString());
        }

        public void SendPower(int power)
        {
            lock (sync)
                Params["p"] = power.ToString();
            Event('p', power.ToString());
        }

        // Barcode trigger: the scan, then the stop that ends it.
        public void Scan()
        {
            Send("~eC" + Barcode + "\r\n~As0000\r\n");
        }

        //-----------------------------------------------------------------------------------
        // UDP NOTIFY alive, unicast to <ip>:3400 every second
        //-----------------------------------------------------------------------------------

        public void StartNotify(string ip)
        {
            bool start = notifyTarget == null;
            notifyTarget = ip;
            if (!start)
                return;
            Thread t = new Thread(NotifyLoop);
            t.IsBackground = true;
            t.Start();
        }

        void NotifyLoop()
        {
            using (UdpClient udp = new UdpClient())
            {
                while (running && notifyTarget != null)
                {
                    string msg = "NOTIFY *HTTP/1.1\r\nNTS: ssdp:alive\r\nNT: upnp:com.draderio.device.reader\r\n"
                        + "EXT: 127.0.0.1/" + Mac.Replace(":", "") + ":" + Port + "\r\n"
                        + "USN: deviceType:reader::urn:" + Model() + "/" + SerialNumber + "\r\n";
                    byte[] bytes = Encoding.UTF8.GetBytes(msg);
                    try
                    {
                        udp.Send(bytes, bytes.Length, notifyTarget, 3400);
                    }
                    catch (Exception e)
                    {
                        Log("notify failed: " + e.Message);
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        string Model()
        {
            string prefix = Version.Split('-')[0].ToLower();
            if (prefix == "bd" || prefix == "sp") return "AT388";
            if (prefix == "df") return "AT188N";
            if (prefix == "dt") return "ATD100";
            return "Reader";
        }

        //-----------------------------------------------------------------------------------
        // Helpers
        //-----------------------------------------------------------------------------------

        static string Hex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        // Text for the log, with control characters shown as \r, \n or <hex>.
        static string Show(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\r') sb.Append("\\r");
                else if (c == '\n') sb.Append("\\n");
                else if (c < 0x20 || c > 0x7E) sb.Append("<" + ((int)c).ToString("X2") + ">");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        void Log(string text)
        {
            if (Verbose)
                Console.WriteLine(text);
        }
    }
}
