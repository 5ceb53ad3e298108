/*
 * COM enum of operation results in which NoError is zero and every other member is nonzero. The
 * codes fall into bands: small values up to 15, 0x4000 to 0x4002, 0x5000 to 0x5004, 0x6000 to
 * 0x6006, 0x7000, 0x7ffe to 0x7fff, 0xf001 to 0xf009, and 0xfffb to 0xffff. Every value fits in 16
 * bits, and OperationFailed holds the largest, 0xffff.
 */
namespace com.draderio.lib.@extension.interop.types
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("1878511C-B22B-4D25-8B7C-F2EA28D86B24"), ComVisible(true)]
    public enum ResultCode
    {
        BusyDevice = 0xfffc,
        CommandFormatError = 0xf007,
        ConnectFail = 0x6006,
        CRCError = 0xf002,
        HandleMismatch = 0xf001,
        InOperation = 0x4002,
        InsufficientPower = 11,
        InvalidCommand = 0xfffd,
        InvalidModule = 0x4000,
        InvalidParameter = 0x5002,
        InvalidPassword = 0xf004,
        InvalidReceivePacket = 0x6005,
        InvalidResponse = 0x5000,
        InvalidResponseData = 0x5003,
        InvalidResponseExParam = 0x5004,
        InvalidResponseIndex = 0x5001,
        InvalidSendPacket = 0x6004,
        LowBattery = 0xfffe,
        MemoryLocked = 4,
        MemoryOverrun = 3,
        NoError = 0,
        NoTagReply = 0xf003,
        NonSpecificError = 15,
        NotSupported = 0x4001,
        OperationFailed = 0xffff,
        OtherError = 1,
        OutOfRetries = 0xf009,
        ParamError = 0xfffb,
        ReadCountInvalid = 0xf008,
        ReceiveFail = 0x6001,
        ReceiveTimeout = 0x6003,
        SendFail = 0x6000,
        SendTimeout = 0x6002,
        SystemError = 0x7fff,
        TagLost = 0xf006,
        Timeout = 0x7000,
        Undefined = 2,
        UnknownError = 0x7ffe,
        ZeroKillPassword = 0xf005
    }
}
