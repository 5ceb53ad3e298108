// Stand-in, not the real library: the part of the Draderio.NetAPI module API (namespace Core) that
// ATProtocolATT739 and ATModuleRfidUhfRM87X call, derived from those calls alone. BaseReader also
// stands in for the RM87X radio module: it holds tags in memory (its Tags list, filled by whoever
// creates it) and answers each message from them. Nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Draderio.NetAPI.Protocol.IRP1;

namespace Draderio.NetAPI.Core
{
    /// <summary>A message the reader can be sent.</summary>
    public interface IMessage
    {
    }

    /// <summary>The outcome of a message, or a notification the reader raises by itself.</summary>
    public interface IMessageNotification
    {
        /// <summary>0 when the message succeeded.</summary>
        int StatusCode { get; }
        string ErrInfo { get; }
        /// <summary>The full type name, e.g. "Draderio.NetAPI.Protocol.IRP1.RXD_TagData".</summary>
        string GetMessageType();
    }

    /// <summary>Base of every message: its status is filled in by BaseReader.Send.</summary>
    public abstract class Message : IMessage, IMessageNotification
    {
        public int StatusCode { get; internal set; }
        public string ErrInfo { get; internal set; } = "";

        public string GetMessageType()
        {
            return GetType().FullName;
        }
    }

    public delegate void MessageNotificationHandler(BaseReader reader, IMessageNotification msg);

    /// <summary>
    /// One tag in the field. Memory is hex text in whole 16-bit words. Lock flags are indexed by
    /// the lock target byte of LockMemoryBank_6C: 1 TID, 2 EPC, 3 USER, 4 access password,
    /// 5 kill password.
    /// </summary>
    public class Tag
    {
        public string EPC = "";
        public string TID = "";
        public string User = "";
        public string AccessPassword = "00000000";
        public string KillPassword = "00000000";
        public byte Rssi;
        public bool[] Locked = new bool[6];
        public bool[] PermaLocked = new bool[6];
        public bool Killed;

        /// <summary>Bank by its Gen2 number: 0 reserved (kill, access), 1 EPC (CRC, PC, EPC), 2 TID, 3 USER.</summary>
        internal string getBank(int bank)
        {
            switch (bank)
            {
                case 0: return KillPassword + AccessPassword;
                case 1: return "0000" + ((EPC.Length / 4) << 11).ToString("X4") + EPC;
                case 2: return TID;
                case 3: return User;
            }
            return "";
        }

        internal void setBank(int bank, string value)
        {
            switch (bank)
            {
                case 0: KillPassword = value.Substring(0, 8); AccessPassword = value.Substring(8, 8); break;
                case 1: EPC = value.Substring(8); break;
                case 2: TID = value; break;
                case 3: User = value; break;
            }
        }

        /// <summary>The lock target that guards a word of a bank.</summary>
        internal static int getTarget(int bank, int word)
        {
            switch (bank)
            {
                case 0: return word < 2 ? 5 : 4;
                case 1: return 2;
                case 2: return 1;
                default: return 3;
            }
        }
    }

    /// <summary>
    /// The reader object (the radio module). Send answers each message at once from Tags; a
    /// continuous ReadTag raises one RXD_TagData per tag through OnMessageNotificationReceived every
    /// 50 ms until PowerOff_800. A failure leaves a non-zero StatusCode on the message and Send
    /// returns false (before Connect every message fails with ERR_NO_TAG). The codes are those
    /// ATProtocolATT739.getErrorCode maps.
    /// </summary>
    public class BaseReader
    {
        public const int ERR_FORMAT = 0x62;     // wrong format, memory overrun: reader code 0003
        public const int ERR_LOCKED = 0x63;     // memory locked: 0004
        public const int ERR_PASSWORD = 0x64;   // wrong or missing password: F004
        public const int ERR_NO_TAG = 0x6F;     // no tag answered: 000F

        public string Address;
        public List<Tag> Tags = new List<Tag>();
        public string Version = "V1.0.0";
        public string SerialNo = "RM87X-000000000001";
        public byte ReaderMode = 0;
        public byte Buzzer = 1;

        public bool IsConnected { get; private set; }

        public event MessageNotificationHandler OnMessageNotificationReceived;

        private volatile bool mScanning;
        private Thread mScanThread;
        private SelectTag_6C mSelect;

        public BaseReader(string address)
        {
            Address = address;
        }

        public bool Connect()
        {
            IsConnected = true;
            return true;
        }

        public bool Send(IMessage msg)
        {
            Message m = (Message)msg;
            m.StatusCode = IsConnected ? answer(m) : ERR_NO_TAG;
            m.ErrInfo = m.StatusCode == 0 ? "" : string.Format("status 0x{0:X2}", m.StatusCode);
            return m.StatusCode == 0;
        }

        private int answer(Message msg)
        {
            if (msg is SysQuery_800 query)
            {
                byte[] data = null;
                switch (query.Sub)
                {
                    case 35: data = Encoding.ASCII.GetBytes(Version); break;
                    case 39: data = Encoding.ASCII.GetBytes(SerialNo); break;
                    case (byte)SysConfig_800.SubCode.Query_RFF_RF_Flag_6D: data = new byte[] { ReaderMode }; break;
                    case (byte)SysConfig_800.SubCode.Query_BuzzerControl_67: data = new byte[] { Buzzer }; break;
                    default: return ERR_FORMAT;
                }
                query.ReceivedMessage = new SysQuery_800.Reply { QueryData = data };
                return 0;
            }
            if (msg is SysConfig_800 config)
            {
                switch (config.Sub)
                {
                    case 0x00: ReaderMode = 0; Buzzer = 1; break;     // {0xAA}: parameters back to defaults
                    case (byte)SysConfig_800.SubCode.Config_RFF_RF_Flag_6D: ReaderMode = config.Data[0]; break;
                    case (byte)SysConfig_800.SubCode.Config_BuzzerControl_67: Buzzer = config.Data[0]; break;
                    default: return ERR_FORMAT;
                }
                return 0;
            }
            if (msg is PowerOff_800)
            {
                stopScan();
                return 0;
            }
            if (msg is SelectTag_6C select)
            {
                mSelect = select;
                return 0;
            }
            if (msg is ReadTag read)
            {
                List<Tag> tags = findTags(null, MemoryBank.EPCMEM);
                if (read.Once)
                {
                    if (tags.Count > 0)
                    {
                        read.ReceivedMessage = new ReadTag.Reply { List_RXD_TagData = tags.ConvertAll(t => new RXD_TagData(t)).ToArray() };
                    }
                    return 0;
                }
                startScan(tags);
                return 0;
            }

            lock (Tags)
            {
                if (msg is AccessReadTag access)
                {
                    Tag tag = findTag(access.Mask, access.MaskBank);
                    if (tag == null) return ERR_NO_TAG;
                    int status = open(tag, access.Password, out bool secured);
                    if (status != 0) return status;
                    if (isGuarded(tag, access.Bank, (int)access.Offset, access.Count, secured, false)) return ERR_LOCKED;
                    string bank = tag.getBank(access.Bank);
                    if ((access.Offset + access.Count) * 4 > bank.Length) return ERR_FORMAT;
                    access.ReceivedMessage = new AccessReadTag.Reply { TagData = Util.ConvertHexStringToByteArray(bank.Substring((int)access.Offset * 4, access.Count * 4)) };
                    return 0;
                }
                if (msg is WriteTag_6C write)
                {
                    Tag tag = findTag(write.Mask, write.MaskBank);
                    if (tag == null) return ERR_NO_TAG;
                    int status = open(tag, write.Password, out bool secured);
                    if (status != 0) return status;
                    string data = Util.ConvertByteArrayToHexString(write.Data);
                    string bank = tag.getBank((int)write.Bank);
                    if (data.Length < write.Count * 4 || (write.Offset + write.Count) * 4 > bank.Length) return ERR_FORMAT;
                    if (isGuarded(tag, (int)write.Bank, (int)write.Offset, write.Count, secured, true)) return ERR_LOCKED;
                    tag.setBank((int)write.Bank, bank.Substring(0, (int)write.Offset * 4) + data.Substring(0, write.Count * 4) + bank.Substring(((int)write.Offset + write.Count) * 4));
                    return 0;
                }
                if (msg is LockMemoryBank_6C lockBank)
                {
                    Tag tag = findTag(null, MemoryBank.EPCMEM);
                    if (tag == null) return ERR_NO_TAG;
                    int status = open(tag, lockBank.Password, out bool secured);
                    if (status != 0) return status;
                    if (!secured) return ERR_PASSWORD;
                    if (lockBank.Target < 1 || lockBank.Target > 5 || lockBank.Operation > 3) return ERR_FORMAT;
                    if (tag.PermaLocked[lockBank.Target]) return ERR_LOCKED;
                    // 0 lock, 1 unlock, 2 permanent lock, 3 permanent unlock
                    tag.Locked[lockBank.Target] = (lockBank.Operation % 2) == 0;
                    tag.PermaLocked[lockBank.Target] = lockBank.Operation >= 2;
                    return 0;
                }
                if (msg is KillTag_6C kill)
                {
                    Tag tag = findTag(kill.Mask, MemoryBank.EPCMEM);
                    if (tag == null) return ERR_NO_TAG;
                    string password = Util.ConvertByteArrayToHexString(kill.KillPassword);
                    if (isZero(password) || !password.Equals(tag.KillPassword, StringComparison.OrdinalIgnoreCase)) return ERR_PASSWORD;
                    tag.Killed = true;
                    return 0;
                }
            }
            return ERR_FORMAT;
        }

        /// <summary>
        /// A zero or empty password leaves the tag open; any other must be its access password.
        /// Secured is also true for a tag whose access password is zero.
        /// </summary>
        private static int open(Tag tag, byte[] password, out bool secured)
        {
            string value = Util.ConvertByteArrayToHexString(password);
            secured = isZero(tag.AccessPassword);
            if (isZero(value)) return 0;
            if (!value.Equals(tag.AccessPassword, StringComparison.OrdinalIgnoreCase)) return ERR_PASSWORD;
            secured = true;
            return 0;
        }

        /// <summary>
        /// A locked area refuses writes unless the tag is secured, a permanently locked one always;
        /// of the reads only those of the passwords are guarded.
        /// </summary>
        private static bool isGuarded(Tag tag, int bank, int offset, int count, bool secured, bool write)
        {
            for (int word = offset; word < offset + count; word++)
            {
                int target = Tag.getTarget(bank, word);
                if ((write || bank == 0) && tag.Locked[target] && (tag.PermaLocked[target] || !secured)) return true;
            }
            return false;
        }

        private static bool isZero(string hex)
        {
            return hex.Trim('0').Length == 0;
        }

        private Tag findTag(byte[] mask, MemoryBank maskBank)
        {
            List<Tag> tags = findTags(mask, maskBank);
            return tags.Count > 0 ? tags[0] : null;
        }

        /// <summary>
        /// The tags in the field that are not killed and whose bank starts with the mask. A
        /// SelectTag_6C applies to the next message that looks for tags, then it is used up.
        /// </summary>
        private List<Tag> findTags(byte[] mask, MemoryBank maskBank)
        {
            SelectTag_6C select = mSelect;
            mSelect = null;
            lock (Tags)
            {
                return Tags.FindAll(t => !t.Killed && matches(t, mask, maskBank)
                    && (select == null || matches(t, select.Mask, select.Bank)));
            }
        }

        private static bool matches(Tag tag, byte[] mask, MemoryBank bank)
        {
            string value = bank == MemoryBank.TIDMEM ? tag.TID : tag.EPC;
            return value.StartsWith(Util.ConvertByteArrayToHexString(mask), StringComparison.OrdinalIgnoreCase);
        }

        private void startScan(List<Tag> tags)
        {
            stopScan();
            mScanning = true;
            mScanThread = new Thread(() =>
            {
                while (mScanning)
                {
                    foreach (Tag tag in tags)
                    {
                        if (mScanning && !tag.Killed)
                        {
                            OnMessageNotificationReceived?.Invoke(this, new RXD_TagData(tag));
                        }
                    }
                    Thread.Sleep(50);
                }
            });
            mScanThread.IsBackground = true;
            mScanThread.Start();
        }

        private void stopScan()
        {
            mScanning = false;
            if (mScanThread != null && mScanThread != Thread.CurrentThread)
            {
                mScanThread.Join();
            }
            mScanThread = null;
        }
    }

    public static class Util
    {
        /// <summary>Upper-case hex, two digits a byte; null gives "".</summary>
        public static string ConvertByteArrayToHexString(byte[] data)
        {
            return data == null ? "" : BitConverter.ToString(data).Replace("-", "");
        }

        /// <summary>Two hex digits a byte; null or "" gives an empty array. An odd length throws.</summary>
        public static byte[] ConvertHexStringToByteArray(string hex)
        {
            hex = hex ?? "";
            if (hex.Length % 2 != 0)
            {
                throw new ArgumentException("Odd hex length: " + hex);
            }
            byte[] data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return data;
        }
    }
}
