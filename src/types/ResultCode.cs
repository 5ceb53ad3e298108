using System;
using com.draderio.lib.util;

namespace com.draderio.lib.types
{
    /// <summary>
    /// Result codes fall into bands: 0–15 for low single-digit codes, 0x4000 for module state,
    /// 0x5000 for response parsing, 0x6000 for transport, 0x7000 and up for timeouts and general
    /// failures, and 0xF001 and up for tag and device replies. Values must stay unique, and a new
    /// code belongs in its band.
    /// </summary>
    public enum ResultCode
    {
        /// <summary>
        /// NoError is the only success value and also the enum's default, so an unset ResultCode
        /// reads as success.
        /// </summary>
        [ExtraDescription("No Error")]
        NoError = 0,
        [ExtraDescription("Other Error")]
        OtherError = 1,
        [ExtraDescription("Undefined")]
        Undefined = 2,
        [ExtraDescription("Memory Overrun")]
        MemoryOverrun = 3,
        [ExtraDescription("Memory Locked")]
        MemoryLocked = 4,
        [ExtraDescription("Insufficient Power")]
        InsufficientPower = 11,
        [ExtraDescription("Non-Specific Error")]
        NonSpecificError = 15,

        /// <summary>
        /// Codes from 0x4000 upward sit well above the low band, so the two ranges never overlap.
        /// </summary>
        [ExtraDescription("Invalid Module Object")]
        InvalidModule = 0x4000,
        [ExtraDescription("Not Supported")]
        NotSupported = 0x4001,
        [ExtraDescription("In Operation")]
        InOperation = 0x4002,

        [ExtraDescription("Invalid Response")]
        InvalidResponse = 0x5000,
        [ExtraDescription("Invalid Response Index")]
        InvalidResponseIndex = 0x5001,
        [ExtraDescription("Invalid Parameter")]
        InvalidParameter = 0x5002,
        [ExtraDescription("Invalid Response Data")]
        InvalidResponseData = 0x5003,
        [ExtraDescription("Invalid Response Extend Parameter")]
        InvalidResponseExParam = 0x5004,

        /// <summary>
        /// Send and receive failures are kept apart from their timeouts (0x6002, 0x6003), so
        /// callers can tell a failed transfer from an expired wait.
        /// </summary>
        [ExtraDescription("Send Failed")]
        SendFail = 0x6000,
        [ExtraDescription("Receive Failed")]
        ReceiveFail = 0x6001,
        [ExtraDescription("Send Timeout")]
        SendTimeout = 0x6002,
        [ExtraDescription("Receive Timeout")]
        ReceiveTimeout = 0x6003,
        [ExtraDescription("Invalid Send Packet")]
        InvalidSendPacket = 0x6004,
        [ExtraDescription("Invalid Receive Packet")]
        InvalidReceivePacket = 0x6005,
        [ExtraDescription("Connection Failed")]
        ConnectFail = 0x6006,

        /// <summary>
        /// This general Timeout is separate from SendTimeout and ReceiveTimeout.
        /// </summary>
        [ExtraDescription("Timeout")]
        Timeout = 0x7000,

        /// <summary>
        /// 0x7FFE and 0x7FFF are the last values below 0x8000, so the bands after them start at
        /// 0xF001.
        /// </summary>
        [ExtraDescription("Unknown Error")]
        UnknownError = 0x7FFE,
        [ExtraDescription("System Error")]
        SystemError = 0x7FFF,

        /// <summary>Handle mismatch.</summary>
        [ExtraDescription("Handle mismatch")]
        HandleMismatch =	0xf001,
        /// <summary>CRC error on tag response.</summary>
        [ExtraDescription("CRC error on tag response")]
        CRCError =			0xf002,		// tag response CRC error                        
        /// <summary>No tag reply.</summary>
        [ExtraDescription("No tag reply")]
        NoTagReply =		0xf003,	
        /// <summary>Invalid password.</summary>
        [ExtraDescription("Invalid password")]
        InvalidPassword =	0xf004,	
        /// <summary>Zero kill password.</summary>
        [ExtraDescription("Zero kill password")]
        ZeroKillPassword =	0xf005,	// 0 kill password
        /// <summary>Tag lost.</summary>
        [ExtraDescription("Tag lost")]
        TagLost = 0xf006,
        /// <summary>Command format error.</summary>      
        [ExtraDescription("Command format error")]
        CommandFormatError=	0xf007,	// Invalid command (Invalid bit specified in command Parameter is not consistent)
        /// <summary>Read count invalid.</summary>
        [ExtraDescription("Read count invalid")]
        ReadCountInvalid = 0xf008,		// Read Count is not valid

        /// <summary>Out of retries.</summary>
        [ExtraDescription("Out of retries")]
        OutOfRetries = 0xf009,		// out of retries by tag retry count


        /// <summary>Parameter error.</summary>
        [ExtraDescription("Parameter error")]
        ParamError = 0xfffb,		// Parameter error
        /// <summary>Busy Device.</summary>
        [ExtraDescription("Busy Device")]
        BusyDevice = 0xfffc,
        /// <summary>Invalid command.</summary>
        [ExtraDescription("Invalid command")]
        InvalidCommand = 0xfffd,		// Invalid command (Not supporte on this device)            
        /// <summary>Low battery.</summary>
        [ExtraDescription("Low battery")]
        LowBattery = 0xFFFE,	// storage battery low (reduced processing limit level). 
        /// <summary>Operation failed.</summary>
        [ExtraDescription("Operation failed")]
        OperationFailed = 0xffff		// Processing failure (execution control if the processing of the command fails)  

    }
}
