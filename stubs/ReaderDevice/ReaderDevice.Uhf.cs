// Stand-in reader device (test double, not the product): UHF inventory and tag access on the
// tags held in memory.
//
// Inventory "~af": "~Af0000", one "~eT<EPC>[,<rssi>,<phase>[,<freq Hz>]]" per tag that is not
// killed, then "~As0000"; with continuous mode ("c" = "1") a round every 200 ms until "~as".
// Access "~ar/aw/al/ap/ak": "~A<sub>0000", then "~eA<code>,<r|w|l|p|k>,<EPC>[,rssi,phase[,freq]]
// [,read data]", then "~As0000". They act on the first tag that is not killed. Rules:
// - no tag: F003 (no tag reply); bad request data: FFFB.
// - password (the last "~ww", hex; empty = 0) is checked when the tag's access password is not
//   zero or the area is locked: it must equal the tag's; otherwise F004, or 0004 when none was
//   given for a locked area. For reads only the reserved bank's lock counts.
// - writes to, and lock changes of, a permalocked area: 0004; locked + permalocked password
//   areas cannot be read: 0004.
// - words outside the bank: 0003 (the EPC bank may grow to PC + 31 EPC words).
// - kill: the kill password must be non-zero and match, else F004.
using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace stubs
{
    public partial class ReaderDevice
    {
        volatile bool inventoryRunning;
        int inventoryRound;

        bool ReportRssi
        {
            get { return Param("8", "0").Trim() == "1"; }
        }

        // Firmware that reports the carrier frequency with RSSI: AT388 ("bd-", "sp-") from
        // 2.2.1.7, and the AT188N, AT188NP and ATS models.
        bool ReportsFrequency()
        {
            int dash = Version.IndexOf('-');
            if (dash < 0)
                return false;
            string prefix = Version.Substring(0, dash).ToLower();
            if (prefix == "df" || prefix == "pa" || prefix == "ats" || prefix == "ats2")
                return true;
            if (prefix != "bd" && prefix != "sp")
                return false;
            System.Version number;
            return System.Version.TryParse(Version.Substring(dash + 1), out number) && number >= new System.Version(2, 2, 1, 7);
        }

        // The first used channel slot, in Hz.
        int CurrentFrequency()
        {
            long used = 0;
            long.TryParse(Param("L", "1").Trim(), NumberStyles.HexNumber, null, out used);
            for (int i = 0; i < Frequencies.Count; i++)
            {
                if ((used & (1L << i)) != 0)
                    return Frequencies[i];
            }
            return Frequencies.Count > 0 ? Frequencies[0] : 0;
        }

        string SignalFields(Tag tag)
        {
            string text = "," + ((ushort)(tag == null ? 0 : tag.Rssi)).ToString("X4")
                + "," + ((ushort)(tag == null ? 0 : tag.Phase)).ToString("X4");
            if (ReportsFrequency())
                text += "," + CurrentFrequency().ToString("X8");
            return text;
        }

        //-----------------------------------------------------------------------------------
        // Inventory
        //-----------------------------------------------------------------------------------

        void Inventory()
        {
            StopInventory();
            Reply('A', 'f', "0000", "");
            if (Param("c", "0").Trim() != "1")
            {
                ReportTags();
                Reply('A', 's', "0000", "");
                return;
            }

            inventoryRunning = true;
            int round = inventoryRound;
            Thread t = new Thread(() =>
            {
                while (true)
                {
                    lock (sync)
                    {
                        if (!running || round != inventoryRound)
                            return;
                        ReportTags();
                    }
                    Thread.Sleep(200);
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        void StopInventory()
        {
            inventoryRunning = false;
            inventoryRound++;
        }

        void ReportTags()
        {
            foreach (Tag tag in Tags.ToArray())
            {
                if (!tag.Killed)
                    Event('T', tag.EPC + (ReportRssi ? SignalFields(tag) : ""));
            }
        }

        //-----------------------------------------------------------------------------------
        // Tag access
        //-----------------------------------------------------------------------------------

        void Access(char sub, string data)
        {
            Tag tag = null;
            foreach (Tag t in Tags.ToArray())
            {
                if (!t.Killed)
                {
                    tag = t;
                    break;
                }
            }

            Reply('A', sub, "0000", "");
            string code;
            string read = "";
            if (tag == null)
                code = "F003";
            else
            {
                try
                {
                    string[] f = data.Split(',');
                    switch (sub)
                    {
                        case 'r': code = Read(tag, f, out read); break;
                        case 'w': code = Write(tag, f); break;
                        case 'l': code = Lock(tag, Hex(f[0]), Hex(f[1])); break;
                        case 'p': code = Permalock(tag, Hex(f[0])); break;
                        default: code = Kill(tag, data); break;
                    }
                }
                catch (Exception)
                {
                    code = "FFFB";
                }
            }

            string result = code + "," + sub + "," + (tag == null ? "" : tag.EPC);
            if (ReportRssi)
                result += SignalFields(tag);
            if (read.Length > 0)
                result += "," + read;
            Event('A', result);
            Reply('A', 's', "0000", "");
        }

        // "bank,offset hex,length hex" (length 0 = to the end of the bank).
        string Read(Tag tag, string[] f, out string read)
        {
            read = "";
            int bank = int.Parse(f[0]);
            int offset = Hex(f[1]);
            int length = Hex(f[2]);
            ushort[] mem = tag.GetBank(bank);
            if (length == 0)
                length = mem.Length - offset;
            if (offset < 0 || length <= 0 || offset + length > mem.Length)
                return "0003";

            int area = Area(bank, offset, length);
            string check = CheckPassword(tag, bank == 0 && (tag.Locked & area) != 0);
            if (check != null)
                return check;
            if (bank == 0 && (tag.Locked & tag.Permalocked & area) != 0)
                return "0004";

            read = Tag.ToHex(mem, offset, length);
            return "0000";
        }

        // "bank,offset hex,count hex,word,word..."
        string Write(Tag tag, string[] f)
        {
            int bank = int.Parse(f[0]);
            int offset = Hex(f[1]);
            int count = Hex(f[2]);
            if (count <= 0 || f.Length < 3 + count)
                return "FFFB";
            ushort[] words = new ushort[count];
            for (int i = 0; i < count; i++)
                words[i] = (ushort)Hex(f[3 + i]);

            int size = bank == 1 ? 2 + 31 : tag.GetBank(bank).Length;
            if (offset < 0 || offset + count > size)
                return "0003";

            int area = Area(bank, offset, count);
            string check = CheckPassword(tag, (tag.Locked & area) != 0);
            if (check != null)
                return check;
            if ((tag.Locked & tag.Permalocked & area) != 0)
                return "0004";

            tag.WriteBank(bank, offset, words);
            return "0000";
        }

        // For each bit of mask: action bit 1 locks, 0 unlocks.
        string Lock(Tag tag, int action, int mask)
        {
            string check = CheckPassword(tag, false);
            if (check != null)
                return check;
            if ((mask & tag.Permalocked) != 0)
                return "0004";
            tag.Locked = (tag.Locked & ~mask) | (action & mask);
            return "0000";
        }

        // Each bit set locks that area for good.
        string Permalock(Tag tag, int bits)
        {
            string check = CheckPassword(tag, false);
            if (check != null)
                return check;
            tag.Locked |= bits;
            tag.Permalocked |= bits;
            return "0000";
        }

        string Kill(Tag tag, string password)
        {
            long given = ParsePassword(password);
            if (tag.KillPassword == 0 || given != tag.KillPassword)
                return "F004";
            tag.Killed = true;
            return "0000";
        }

        // null when the operation may go on, else its result code.
        string CheckPassword(Tag tag, bool locked)
        {
            long given = ParsePassword(Param("w", ""));
            if (tag.AccessPassword == 0 && !locked)
                return null;
            if (given == tag.AccessPassword)
                return null;
            return (given == 0 && locked) ? "0004" : "F004";
        }

        // The lock area that the words belong to (reserved bank: kill and/or access password).
        static int Area(int bank, int offset, int length)
        {
            switch (bank)
            {
                case 0:
                    int area = 0;
                    if (offset < 2)
                        area |= Tag.KillPwdArea;
                    if (offset + length > 2)
                        area |= Tag.AccessPwdArea;
                    return area;
                case 1: return Tag.EpcArea;
                case 2: return Tag.TidArea;
                default: return Tag.UserArea;
            }
        }

        // Hex password text; empty = 0, not hex = -1 (never matches).
        static long ParsePassword(string text)
        {
            text = (text ?? "").Trim();
            if (text.Length == 0)
                return 0;
            uint value;
            return uint.TryParse(text, NumberStyles.HexNumber, null, out value) ? value : -1;
        }

        static int Hex(string text)
        {
            return int.Parse(text.Trim(), NumberStyles.HexNumber);
        }
    }
}
