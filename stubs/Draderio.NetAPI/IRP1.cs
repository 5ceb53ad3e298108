// Stand-in, not the real library: the messages of the Draderio.NetAPI module API (namespace
// Protocol.IRP1) that ATProtocolATT739 and ATModuleRfidUhfRM87X use, derived from those calls alone.
// They only carry data; Core.BaseReader (the stand-in radio module) answers them.
using Draderio.NetAPI.Core;

namespace Draderio.NetAPI.Protocol.IRP1
{
    /// <summary>Gen2 bank numbers; an int cast gives the others (3 is USER).</summary>
    public enum MemoryBank
    {
        EPCMEM = 1,
        TIDMEM = 2
    }

    /// <summary>Reads a system value: 35 version, 39 serial number, or a SysConfig_800.SubCode.</summary>
    public class SysQuery_800 : Message
    {
        public class Reply
        {
            public byte[] QueryData;
        }

        public byte Sub;
        public Reply ReceivedMessage;

        public SysQuery_800(byte sub)
        {
            Sub = sub;
        }
    }

    /// <summary>Writes a system value. Sub 0x00 with {0xAA} sets the parameters back to defaults.</summary>
    public class SysConfig_800 : Message
    {
        public enum SubCode : byte
        {
            Config_RFF_RF_Flag_6D = 0x6D,
            Query_RFF_RF_Flag_6D = 0x6D,
            Config_BuzzerControl_67 = 0x67,
            Query_BuzzerControl_67 = 0x67
        }

        public byte Sub;
        public byte[] Data;

        public SysConfig_800(byte sub, byte[] data)
        {
            Sub = sub;
            Data = data;
        }
    }

    /// <summary>Stops a running inventory.</summary>
    public class PowerOff_800 : Message
    {
    }

    /// <summary>
    /// Inventory. Without once the reader streams RXD_TagData notifications until PowerOff_800;
    /// with once it answers one round in ReceivedMessage (null when no tag answered).
    /// </summary>
    public class ReadTag : Message
    {
        public enum ReadMemoryBank
        {
            EPC
        }

        public class Reply
        {
            public RXD_TagData[] List_RXD_TagData;
        }

        public ReadMemoryBank Bank;
        public bool Once;
        public byte Antenna;
        public Reply ReceivedMessage;

        public ReadTag(ReadMemoryBank bank)
        {
            Bank = bank;
        }

        public ReadTag(ReadMemoryBank bank, bool once)
        {
            Bank = bank;
            Once = once;
        }
    }

    /// <summary>One tag seen by an inventory.</summary>
    public class RXD_TagData : Message
    {
        public class Reply
        {
            public byte[] EPC;
            public byte[] RSSI;
            public byte[] TID;
            public byte[] UserData;
        }

        public Reply ReceivedMessage;

        public RXD_TagData(Tag tag)
        {
            ReceivedMessage = new Reply
            {
                EPC = Util.ConvertHexStringToByteArray(tag.EPC),
                RSSI = new byte[] { tag.Rssi },
                TID = new byte[0],
                UserData = new byte[0]
            };
        }
    }

    /// <summary>Limits the next message that looks for tags to those whose bank starts with Mask.</summary>
    public class SelectTag_6C : Message
    {
        public MemoryBank Bank;
        public byte Action;
        public byte BitLength;
        public byte[] Mask;

        public SelectTag_6C(MemoryBank bank, byte action, byte bitLength, byte[] mask)
        {
            Bank = bank;
            Action = action;
            BitLength = bitLength;
            Mask = mask;
        }
    }

    /// <summary>Writes Count words of Data at word Offset of Bank, on the first tag matching Mask.</summary>
    public class WriteTag_6C : Message
    {
        public byte Antenna;
        public byte[] Data;
        public MemoryBank Bank;
        public uint Offset;
        public byte Count;
        public byte[] Password;
        public byte[] Mask;
        public MemoryBank MaskBank;

        public WriteTag_6C(byte antenna, byte[] data, MemoryBank bank, uint offset, byte count, byte[] password, byte[] mask, MemoryBank maskBank)
        {
            Antenna = antenna;
            Data = data;
            Bank = bank;
            Offset = offset;
            Count = count;
            Password = password;
            Mask = mask;
            MaskBank = maskBank;
        }
    }

    /// <summary>Reads Count words at word Offset of Bank (Gen2 number), on the first tag matching Mask.</summary>
    public class AccessReadTag : Message
    {
        public class Reply
        {
            public byte[] TagData;
        }

        public byte Antenna;
        public byte[] Password;
        public byte Bank;
        public uint Offset;
        public byte Count;
        public byte[] Mask;
        public MemoryBank MaskBank;
        public Reply ReceivedMessage;

        public AccessReadTag(byte antenna, byte[] password, byte bank, uint offset, byte count, byte[] mask, MemoryBank maskBank)
        {
            Antenna = antenna;
            Password = password;
            Bank = bank;
            Offset = offset;
            Count = count;
            Mask = mask;
            MaskBank = maskBank;
        }
    }

    /// <summary>
    /// Operation 0 lock, 1 unlock, 2 permanent lock, 3 permanent unlock, on target 1 TID, 2 EPC,
    /// 3 USER, 4 access password, 5 kill password.
    /// </summary>
    public class LockMemoryBank_6C : Message
    {
        public byte Antenna;
        public byte[] Password;
        public byte Operation;
        public byte Target;

        public LockMemoryBank_6C(byte antenna, byte[] password, byte operation, byte target)
        {
            Antenna = antenna;
            Password = password;
            Operation = operation;
            Target = target;
        }
    }

    /// <summary>Kills the first tag whose EPC starts with Mask; its kill password must be non-zero.</summary>
    public class KillTag_6C : Message
    {
        public byte Antenna;
        public byte[] KillPassword;
        public byte[] Mask;

        public KillTag_6C(byte antenna, byte[] killPassword, byte[] mask)
        {
            Antenna = antenna;
            KillPassword = killPassword;
            Mask = mask;
        }
    }
}
