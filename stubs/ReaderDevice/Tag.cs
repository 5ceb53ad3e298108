// Stand-in reader device (test double, not the product): one UHF tag in the stand-in's memory.
// Memory banks are hex text, 4 hex digits per 16-bit word.
using System;
using System.Globalization;
using System.Text;

namespace stubs
{
    public class Tag
    {
        // Lock areas, in the bit order of the lock command: kill pwd, access pwd, EPC, TID, USER.
        public const int KillPwdArea = 16;
        public const int AccessPwdArea = 8;
        public const int EpcArea = 4;
        public const int TidArea = 2;
        public const int UserArea = 1;

        public string EPC { get; set; } = "";
        public string TID { get; set; } = "";
        public string USER { get; set; } = "";
        // Reserved bank: words 0-1 kill password, words 2-3 access password.
        public string Reserved { get; set; } = "0000000000000000";
        // Bit set (areas above) = area locked.
        public int Locked { get; set; }
        // Bit set = the lock state of that area can no longer change.
        public int Permalocked { get; set; }
        public bool Killed { get; set; }
        // Reported with RSSI on: RSSI in 0.1 dBm and phase, both sent as 16-bit hex.
        public short Rssi { get; set; } = -625;
        public short Phase { get; set; } = 0x40;

        public Tag()
        {
        }

        public Tag(string epc, string tid = "", string user = "")
        {
            EPC = epc;
            TID = tid;
            USER = user;
        }

        // "EPC[,TID[,USER]]", as on the command line.
        public static Tag Parse(string text)
        {
            string[] f = text.Split(',');
            return new Tag(f[0].Trim(), f.Length > 1 ? f[1].Trim() : "", f.Length > 2 ? f[2].Trim() : "");
        }

        public uint KillPassword
        {
            get { return uint.Parse(Reserved.PadRight(16, '0').Substring(0, 8), NumberStyles.HexNumber); }
        }

        public uint AccessPassword
        {
            get { return uint.Parse(Reserved.PadRight(16, '0').Substring(8, 8), NumberStyles.HexNumber); }
        }

        // Bank 0 reserved, 1 EPC (word 0 CRC, word 1 PC, then the EPC), 2 TID, 3 USER.
        public ushort[] GetBank(int bank)
        {
            switch (bank)
            {
                case 0:
                    return ToWords(Reserved.PadRight(16, '0'));
                case 1:
                    ushort[] epc = ToWords(EPC);
                    ushort[] mem = new ushort[epc.Length + 2];
                    mem[1] = (ushort)(epc.Length << 11);
                    Array.Copy(epc, 0, mem, 2, epc.Length);
                    mem[0] = Crc16(mem, 1);
                    return mem;
                case 2:
                    return ToWords(TID);
                case 3:
                    return ToWords(USER);
            }
            throw new ArgumentException("bank " + bank);
        }

        // Words past the end grow the bank. In the EPC bank a written PC sets the EPC length,
        // otherwise the EPC runs to the last word; the CRC word is always computed.
        public void WriteBank(int bank, int offset, ushort[] words)
        {
            ushort[] old = GetBank(bank);
            ushort[] mem = new ushort[Math.Max(old.Length, offset + words.Length)];
            Array.Copy(old, mem, old.Length);
            Array.Copy(words, 0, mem, offset, words.Length);

            switch (bank)
            {
                case 0:
                    Reserved = ToHex(mem, 0, mem.Length);
                    break;
                case 1:
                    int length = mem.Length - 2;
                    if (offset <= 1 && offset + words.Length > 1)
                        length = mem[1] >> 11;
                    ushort[] epc = new ushort[length];
                    Array.Copy(mem, 2, epc, 0, Math.Min(length, mem.Length - 2));
                    EPC = ToHex(epc, 0, epc.Length);
                    break;
                case 2:
                    TID = ToHex(mem, 0, mem.Length);
                    break;
                case 3:
                    USER = ToHex(mem, 0, mem.Length);
                    break;
            }
        }

        public static ushort[] ToWords(string hex)
        {
            hex = (hex ?? "").Trim();
            if (hex.Length % 4 != 0)
                hex = hex.PadLeft(hex.Length + 4 - hex.Length % 4, '0');
            ushort[] words = new ushort[hex.Length / 4];
            for (int i = 0; i < words.Length; i++)
                words[i] = ushort.Parse(hex.Substring(i * 4, 4), NumberStyles.HexNumber);
            return words;
        }

        public static string ToHex(ushort[] words, int start, int count)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = start; i < start + count; i++)
                sb.Append(words[i].ToString("X4"));
            return sb.ToString();
        }

        // CRC-16 as EPC Gen2 defines it (polynomial 0x1021, preset 0xFFFF, result inverted),
        // over the words from start to the end.
        static ushort Crc16(ushort[] words, int start)
        {
            int crc = 0xFFFF;
            for (int i = start; i < words.Length; i++)
            {
                for (int b = 15; b >= 0; b--)
                {
                    int bit = ((words[i] >> b) ^ (crc >> 15)) & 1;
                    crc = (crc << 1) & 0xFFFF;
                    if (bit != 0)
                        crc ^= 0x1021;
                }
            }
            return (ushort)(~crc & 0xFFFF);
        }
    }
}
