using System;

namespace com.draderio.lib.types
{
    /// <summary>
    /// Types for result codes.
    ///  (Note: Refer to API document about result code)
    /// </summary>
    public enum ResultCode
    {
        /// <summary>No error</summary>
        [ExtraDescriptionAttribute("No Error")]
        NoError = 0x0000,
        /// <summary>Other error</summary>
        [ExtraDescriptionAttribute("Other Error")]
        OtherError = 0x0001,
        /// <summary>Undefined</summary>
        [ExtraDescriptionAttribute("Undefined")]
        Undefined = 0x0002,
        /// <summary>Memory overrun</summary>
        [ExtraDescriptionAttribute("Memory Overrun")]
        MemoryOverrun = 0x0003,
        /// <summary>Memory locked</summary>
        [ExtraDescriptionAttribute("Memory Locked")]
        MemoryLocked = 0x0004,
        /// <summary>Insufficient power</summary>
        [ExtraDescriptionAttribute("Insufficient Power")]
        InsufficientPower = 0x000B,
        /// <summary>Non-specific error</summary>
        [ExtraDescriptionAttribute("Non-Specific Error")]
        NonSpecificError = 0x000F,
        /// <summary>Invalid module object</summary>
        [ExtraDescriptionAttribute("Invalid Module Object")]
        InvalidModule = 0x4000,
        /// <summary>Not supported</summary>
        [ExtraDescriptionAttribute("Not Supported")]
        NotSupported = 0x4001,
        /// <summary>In operation</summary>
        [ExtraDescriptionAttribute("In Operation")]
        InOperation = 0x4002,
        /// <summary>Invalid response</summary>
        [ExtraDescriptionAttribute("Invalid Response")]
        InvalidResponse = 0x5000,
        /// <summary>Invalid response index</summary>
        [ExtraDescriptionAttribute("Invalid Response Index")]
        InvalidResponseIndex = 0x5001,
        /// <summary>Invalid parameter</summary>
        [ExtraDescriptionAttribute("Invalid Parameter")]
        InvalidParameter = 0x5002,
        /// <summary>Invalid response data</summary>
        [ExtraDescriptionAttribute("Invalid Response Data")]
        InvalidResponseData = 0x5003,
        /// <summary>Invalid response extend parameter</summary>
        [ExtraDescriptionAttribute("Invalid Response Extend Parameter")]
        InvalidResponseExParam = 0x5004,
        /// <summary>Send failed</summary>
        [ExtraDescriptionAttribute("Send Failed")]
        SendFail = 0x6000,
        /// <summary>Receive failed</summary>
        [ExtraDescriptionAttribute("Receive Failed")]
        ReceiveFail = 0x6001,
        /// <summary>Send timeout</summary>
        [ExtraDescriptionAttribute("Send Timeout")]
        SendTimeout = 0x6002,
        /// <summary>Receive timeout</summary>
        [ExtraDescriptionAttribute("Receive Timeout")]
        ReceiveTimeout = 0x6003,
        /// <summary>Invalid send packet</summary>
        [ExtraDescriptionAttribute("Invalid Send Packet")]
        InvalidSendPacket = 0x6004,
        /// <summary>Invalid receive packet</summary>
        [ExtraDescriptionAttribute("Invalid Receive Packet")]
        InvalidReceivePacket = 0x6005,
        /// <summary>Connection failed</summary>
        [ExtraDescriptionAttribute("Connection Failed")]
        ConnectFail = 0x6006,
        /// <summary>Timeout</summary>
        [ExtraDescriptionAttribute("Timeout")]
        Timeout = 0x7000,
        /// <summary>Unknown error</summary>
        [ExtraDescriptionAttribute("Unknown Error")]
        UnknownError = 0x7FFE,
        /// <summary>System error</summary>
        [ExtraDescriptionAttribute("System Error")]
        SystemError = 0x7FFF,
        /// <summary>Handle mismatch</summary>
        [ExtraDescriptionAttribute("Handle mismatch")]
        HandleMismatch = 0xF001,
        /// <summary>CRC error on tag response</summary>
        [ExtraDescriptionAttribute("CRC error on tag response")]
        CRCError = 0xF002,
        /// <summary>No tag reply</summary>
        [ExtraDescriptionAttribute("No tag reply")]
        NoTagReply = 0xF003,
        /// <summary>Invalid password</summary>
        [ExtraDescriptionAttribute("Invalid password")]
        InvalidPassword = 0xF004,
        /// <summary>Zero kill password</summary>
        [ExtraDescriptionAttribute("Zero kill password")]
        ZeroKillPassword = 0xF005,
        /// <summary>Tag lost</summary>
        [ExtraDescriptionAttribute("Tag lost")]
        TagLost = 0xF006,
        /// <summary>Command format error</summary>
        [ExtraDescriptionAttribute("Command format error")]
        CommandFormatError = 0xF007,
        /// <summary>Read count invalid</summary>
        [ExtraDescriptionAttribute("Read count invalid")]
        ReadCountInvalid = 0xF008,
        /// <summary>Out of retries</summary>
        [ExtraDescriptionAttribute("Out of retries")]
        OutOfRetries = 0xF009,
        /// <summary>Parameter error</summary>
        [ExtraDescriptionAttribute("Parameter error")]
        ParamError = 0xFFFB,
        /// <summary>Busy Device</summary>
        [ExtraDescriptionAttribute("Busy Device")]
        BusyDevice = 0xFFFC,
        /// <summary>Invalid command</summary>
        [ExtraDescriptionAttribute("Invalid command")]
        InvalidCommand = 0xFFFD,
        /// <summary>Low battery</summary>
        [ExtraDescriptionAttribute("Low battery")]
        LowBattery = 0xFFFE,
        /// <summary>Operation failed</summary>
        [ExtraDescriptionAttribute("Operation failed")]
        OperationFailed = 0xFFFF,
    }

    /// <summary>
    /// The numbers are module identifiers. Each ExtraDescription text doubles as the display name
    /// through toString.
    /// </summary>
    public enum ModuleBarcodeType
    {
        /// <summary>Unknown</summary>
        [ExtraDescriptionAttribute("None")]
        None = 0x000, // 0
        [ExtraDescriptionAttribute("AT1D SE955")]
        AT1DSE955 = 0x001, // 1
        [ExtraDescriptionAttribute("AT1D SE965")]
        AT1DSE965 = 0x002, // 2
        [ExtraDescriptionAttribute("AT2D IT5X80")]
        AT2DIT5X80 = 0x003, // 3
        [ExtraDescriptionAttribute("AT2D SE4710")]
        AT2DSE4710 = 0x004, // 4
        [ExtraDescriptionAttribute("AT2D N368X")]
        AT2DN368X = 0x005, // 5
        [ExtraDescriptionAttribute("AT2D N668X")]
        AT2DN668X = 0x006 // 6
    }

    /// <summary>
    /// ModuleRfidHfType 2 HF 모듈
    /// </summary>
    public enum ModuleRfidHfType
    {
        /// <summary>
        /// The HF identifier continues after the barcode numbers: ATSRNFC is 7, not 1.
        /// </summary>
        [ExtraDescriptionAttribute("None")]
        None = 0x000,
        [ExtraDescriptionAttribute("AT SR NFC")]
        ATSRNFC = 0x007,
    }

    /// <summary>
    /// ModuleRfidUhfType 1 UHF 모듈
    /// </summary>
    public enum ModuleRfidUhfType
    {
        /// <summary>Unknown</summary>
        [ExtraDescriptionAttribute("None")]
        None = 0x000, // 0
        [ExtraDescriptionAttribute("I900MA")]
        I900MA = 0x001, // 1
        [ExtraDescriptionAttribute("I2000MI")]
        I2000MI = 0x002, // 2
        [ExtraDescriptionAttribute("AT6EM")]
        AT6EM = 0x003, // 3
        [ExtraDescriptionAttribute("AT9200P")]
        AT9200P = 0x004, // 4
        [ExtraDescriptionAttribute("ATR500S")]
        ATR500S = 0x005, // 5
        [ExtraDescriptionAttribute("ATR2000S")]
        ATR2000S = 0x006, // 6
        [ExtraDescriptionAttribute("RED4S")]
        RED4S = 0x007, // 7
    }

    /// <summary>
    /// Internal to the library. The protocol names appear only in the descriptions.
    /// </summary>
    internal enum ModuleBarcodeProtocolType
    {
        /// <summary>Unknown</summary>
        [ExtraDescriptionAttribute("Unknown")]
        Unknown = 0x000,
        [ExtraDescriptionAttribute("Simple Serial Interface")]
        SSI = 0x001,
        [ExtraDescriptionAttribute("Serial Programming Commands")]
        SPC = 0x002,
    }

    /// <summary>
    /// Device types
    /// </summary>
    public enum DeviceType
    {
        /// <summary>Unknown</summary>
        [ExtraDescriptionAttribute("Unknown")]
        Unknown = 0x00,
        /// <summary>
        /// The numbering is shared with DeviceType use in Version. AT188 and AT188N are distinct
        /// values, and Version.setVersion produces only AT188N.
        /// </summary>
        [ExtraDescriptionAttribute("AT911")]
        AT911 = 1,
        [ExtraDescriptionAttribute("AT911N")]
        AT911N = 2,
        [ExtraDescriptionAttribute("AT511")]
        AT511 = 3,
        [ExtraDescriptionAttribute("AT311")]
        AT311 = 4,
        [ExtraDescriptionAttribute("AT312")]
        AT312 = 5,
        [ExtraDescriptionAttribute("AT911(ELTEZA[US])")]
        AT911_ELTEZA_US = 6,
        [ExtraDescriptionAttribute("AT911(ELTEZA[EU])")]
        AT911_ELTEZA_EU = 7,
        [ExtraDescriptionAttribute("XCRF1003 (QUASANIX)")]
        XCRF1003 = 8,
        [ExtraDescriptionAttribute("AT911N(ELTEZA[US])")]
        AT911N_ELTEZA_US = 9,
        [ExtraDescriptionAttribute("AT911N(ELTEZA[EU])")]
        AT911N_ELTEZA_EU = 10,
        [ExtraDescriptionAttribute("AT870A")]
        AT870A = 11,
        [ExtraDescriptionAttribute("AT288")]
        AT288 = 12,
        [ExtraDescriptionAttribute("AT188")]
        AT188 = 13,
        [ExtraDescriptionAttribute("RF Blaster")]
        RFBlaster = 14,
        [ExtraDescriptionAttribute("RF Prisma")]
        RFPrisma = 15,
        [ExtraDescriptionAttribute("AT288N")]
        AT288N = 16,
        [ExtraDescriptionAttribute("AT188N")]
        AT188N = 17,
        [ExtraDescriptionAttribute("AT388")]
        AT388 = 18,
        [ExtraDescriptionAttribute("ATSL")]
        ATSL = 19,
        [ExtraDescriptionAttribute("ATS100")]
        ATS100 = 20,
        [ExtraDescriptionAttribute("ATD100")]
        ATD100 = 21,
        [ExtraDescriptionAttribute("RP100")]
        RP100 = 22,
        [ExtraDescriptionAttribute("ATD100N")]
        ATD100N = 23
    }

    /// <summary>
    /// Actions are defined which should be performed every chance it is used first
    /// </summary>
    public enum ActionState : int
    {
        /// <summary>Stop</summary>
        [ExtraDescriptionAttribute("Stop Operation")]
        Stop = 0x00,
        [ExtraDescriptionAttribute("Inventory (6c)")]
        Inventory6c = 0x03,
        [ExtraDescriptionAttribute("Inventory (6b)")]
        Inventory6b = 0x04,
        [ExtraDescriptionAttribute("Read Memory (6c)")]
        ReadMemory6c = 0x05,
        [ExtraDescriptionAttribute("Read Memory (6b)")]
        ReadMemory6b = 0x06,
        [ExtraDescriptionAttribute("Write Memory (6c)")]
        WriteMemory6c = 0x07,
        [ExtraDescriptionAttribute("Write Memory (6b)")]
        WriteMemory6b = 0x08,
        [ExtraDescriptionAttribute("Lock Memory")]
        Lock = 0x09,
        [ExtraDescriptionAttribute("Perma Lock Memory")]
        PermaLock = 0x0A,
        [ExtraDescriptionAttribute("Kill Memory")]
        Kill = 0x0B,
        [ExtraDescriptionAttribute("Block Erase")]
        BlockErase = 0x0C,
        [ExtraDescriptionAttribute("Block Write")]
        BlockWrite = 0x0D,

        /// <summary>Decoding barcode</summary>
        [ExtraDescriptionAttribute("Decoding")]
        Decoding = 0x010001,

        /// <summary>Load stored operation</summary>
        [ExtraDescriptionAttribute("Load Stored Data")]
        LoadStoredData = 0x020001, // 131073
        [ExtraDescriptionAttribute("Save Stored Data")]
        SaveStoredData = 0x020002, // 131074
        [ExtraDescriptionAttribute("Remove All Stored Data")]
        RemoveAllStoredData = 0x020003, // 131075
        [ExtraDescriptionAttribute("Default Parameter")]
        DefaultParameter = 0x020004, // 131076

        [ExtraDescriptionAttribute("Inventory And Decode")]
        InventoryAndDecode = 0x030001, // 196609
    }

    /// <summary>
    /// This indicates the action desired to be performed
    /// </summary>
    public enum ActionType
    {
        /// <summary>Inventory and decode (Perform an Inventory and Barcode Decode Operation)</summary>
        [ExtraDescriptionAttribute("Inventory and Decode")]
        InventoryAndDecode = 101,
        /// <summary>
        /// Many values are ASCII character codes, as the trailing comments note. Inventory (102 =
        /// 'f') and InventoryAndDecode (101) carry no such note.
        /// </summary>
        [ExtraDescriptionAttribute("Inventory")]
        Inventory = 102,
        /// <summary>Read memory (Read Memory in user memory base)</summary>
        [ExtraDescriptionAttribute("Read Memory")]
        ReadMemory = 114, //'r'
        /// <summary>Write memory (Write Memory in user memory base)</summary>
        [ExtraDescriptionAttribute("Write Memory")]
        WriteMemory = 119, //'w'
        /// <summary>Lock</summary>
        [ExtraDescriptionAttribute("Lock Tag")]
        Lock = 108, //'l'
        /// <summary>PermaLock (Disables future writes to a memory bank forever)</summary>
        [ExtraDescriptionAttribute("PermaLock Tag")]
        PermaLock = 112, //'p'
        /// <summary>Kill (Destroy the tag permanently)</summary>
        [ExtraDescriptionAttribute("Kill Tag")]
        Kill = 107, //'k'
        /// <summary>Block write</summary>
        [ExtraDescriptionAttribute("Block Write")]
        BlockWrite = 87, //'W'
        /// <summary>Block erase</summary>
        [ExtraDescriptionAttribute("Block Erase")]
        BlockErase = 70, //'F'
        /// <summary>Start decode</summary>
        [ExtraDescriptionAttribute("Start Decode")]
        StartDecode = 100, //'d'
        /// <summary>Load stored operation</summary>
        [ExtraDescriptionAttribute("Load Stored Tag")]
        LoadStoredTag = 76, //'L'
        /// <summary>Save stored operation</summary>
        [ExtraDescriptionAttribute("Save Stored Tag")]
        SaveStoredTag = 84, //'T'
        /// <summary>Remove all stored operation</summary>
        [ExtraDescriptionAttribute("Remove All Stored Tag")]
        RemoveAllStoredTag = 68, //'D'
        /// <summary>Reset device with soft mode</summary>
        [ExtraDescriptionAttribute("Soft Reset")]
        SoftReset = 98, //'b'
        /// <summary>Reset device with hard mode</summary>
        [ExtraDescriptionAttribute("Hard Reset")]
        HardReset = 104, //'h'
        /// <summary>Set default of parameter</summary>
        [ExtraDescriptionAttribute("Default Parameter")]
        DefaultParameter = 0x61, //'a'
        /// <summary>Save parameter</summary>
        [ExtraDescriptionAttribute("Save Parameter")]
        SaveParameter = 0x53, //'S'
        /// <summary>Enter a bypass mode to access the UHF module directly</summary>
        [ExtraDescriptionAttribute("Enter Bypass Mode")]
        EnterBypassMode = 0x42, //'B'
        /// <summary>Enter a bypass mode to read barcode</summary>
        [ExtraDescriptionAttribute("Enter Barcode Bypass Mode")]
        EnterBarcodeBypassMode = 0x59, //'Y'
        /// <summary>Leave bypass mode and start normally</summary>
        [ExtraDescriptionAttribute("Leave Bypass Mode")]
        LeaveBypassMode = 0x43, //'C'
        /// <summary>
        /// Stop is 's' (0x73). ActionUtil maps it to ActionState.Stop, which is 0.
        /// </summary>
        [ExtraDescriptionAttribute("Stop Operation")]
        Stop = 0x73, // 's'
    }

    internal interface IEnumType
    {
        int getCode();
    }
}
