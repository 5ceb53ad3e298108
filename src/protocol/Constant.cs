/*
 * Single-byte codes for the device protocol, grouped by prefix: CMD_ commands and their
 * acknowledgements, ACT_ actions, PARAM_ parameters, EVENT_ notifications and DEBUG_ diagnostics,
 * plus string keys for extra parameters. The static arrays collect each group's codes in one
 * place. Values repeat across groups, so 0x72 is CMD_GET_PARAM, ACT_READ_MEMORY and PARAM_TIME at
 * once, and a byte can only be read together with its group.
 */
namespace com.draderio.lib.protocol
{
    public class Constant
    {
        /// <summary>
        /// ActionType repeats most of these ACT_ codes as enum values, such as Inventory and
        /// ACT_INVENTORY at 0x66.
        /// </summary>
        public const byte ACT_BLOCK_ERASE = 0x45;
        public const byte ACT_BLOCK_WRITE = 0x57;
        /// <summary>
        /// ACT_DECODE_START and ACT_START_DECODE share 100, which is also CMD_DEBUG, DEBUG_MSG and
        /// PARAM_EPC_MASK.
        /// </summary>
        public const byte ACT_DECODE_START = 100;
        public const byte ACT_DEFAULT_PARAMETER = 0x61;
        public const byte ACT_ENTER_BARCODE_BYPADD_MODE = 0x59;
        public const byte ACT_ENTER_BYPASS_MODE = 0x42;
        public const byte ACT_HARD_RESET = 0x68;
        public const byte ACT_INVENTORY = 0x66;
        public const byte ACT_KILL = 0x6b;
        public const byte ACT_LEAVE_BYPASS_MODE = 0x43;
        public const byte ACT_LOAD_STORED_TAG = 0x4c;
        public const byte ACT_LOCK = 0x6c;
        public const byte ACT_PERMA_LOCK = 0x70;
        public const byte ACT_READ_MEMORY = 0x72;
        public const byte ACT_REMOVE_ALL_STORED_TAG = 0x44;
        public const byte ACT_SAVE_PARAMETER = 0x53;
        public const byte ACT_SAVE_STORED_TAG = 0x54;
        public const byte ACT_SOFT_RESET = 0x62;
        public const byte ACT_START_DECODE = 100;
        public const byte ACT_STOP_OPERATION = 0x73;
        public const byte ACT_WRITE_MEMORY = 0x77;
        /// <summary>
        /// Holds 21 entries, one for each ACT_ constant, so 100 appears twice for the two
        /// decode-start names.
        /// </summary>
        public static readonly byte[] ACTION = new byte[] {
            0x66, 0x72, 0x77, 0x6c, 0x70, 0x6b, 0x57, 0x45, 0x73, 100, 0x4c, 0x54, 0x44, 0x62, 0x68, 0x61,
            0x53, 0x42, 0x59, 0x43, 100
         };
        /// <summary>
        /// Each acknowledgement code is its request code minus 0x20: CMD_ACTION 0x61 pairs with
        /// CMD_ACTION_ACK 0x41, and DEBUG, GET_PARAM and SET_PARAM follow the same rule.
        /// </summary>
        public const byte CMD_ACTION = 0x61;
        public const byte CMD_ACTION_ACK = 0x41;
        public const byte CMD_DEBUG = 100;
        public const byte CMD_DEBUG_ACK = 0x44;
        public const byte CMD_ERROR_ACK = 0x45;
        public const byte CMD_EVENT = 0x65;
        public const byte CMD_GET_PARAM = 0x72;
        public const byte CMD_GET_PARAM_ACK = 0x52;
        public const byte CMD_SET_PARAM = 0x77;
        public const byte CMD_SET_PARAM_ACK = 0x57;
        /// <summary>
        /// Holds DEBUG_MSG, DEBUG_MODE and DEBUG_BLE_VER in that order; DEBUG_CONFIG and
        /// DEBUG_FACTORY_GET_CRC are not in it.
        /// </summary>
        public static readonly byte[] DEBUG = new byte[] { 100, 0x73, 0x67 };
        public const byte DEBUG_BLE_VER = 0x67;
        public const byte DEBUG_CONFIG = 0x31;
        public const byte DEBUG_FACTORY_GET_CRC = 70;
        public const byte DEBUG_MODE = 0x73;
        public const byte DEBUG_MSG = 100;
        /// <summary>
        /// Holds TAG_VALUE, STORED_TAG_VALUE, ACCESS_RESULT, REMOTE_KEY and BARCODE_VALUE; the two
        /// change events are not in it, and their codes 0x6f and 0x70 equal PARAM_OPERATION_MODE
        /// and PARAM_POWER_GAIN.
        /// </summary>
        public static readonly byte[] EVENT = new byte[] { 0x54, 70, 0x41, 0x42, 0x43 };
        public const byte EVENT_ACCESS_RESULT = 0x41;
        public const byte EVENT_BARCODE_VALUE = 0x43;
        public const byte EVENT_OPERATON_MODE_CHANGED = 0x6f;
        public const byte EVENT_POWER_GAIN_CHANGED = 0x70;
        public const byte EVENT_REMOTE_KEY = 0x42;
        public const byte EVENT_STORED_TAG_VALUE = 70;
        public const byte EVENT_TAG_VALUE = 0x54;
        /// <summary>
        /// The EXPARAM_ keys are strings, unlike every byte-valued PARAM_ code in this class.
        /// </summary>
        public const string EXPARAM_ALERT_NOTIFY = "alertnot";
        public const string EXPARAM_BUTTON_NOTIFY = "buttonnot";
        public const string EXPARAM_NOTIFY_TERM = "notmode";
        /// <summary>
        /// PARAM_ACCESS_PASSWORD shares 0x77 with CMD_SET_PARAM and ACT_WRITE_MEMORY, so the group
        /// decides the meaning.
        /// </summary>
        public const byte PARAM_ACCESS_PASSWORD = 0x77;
        public const byte PARAM_ACT_READ_LEN = 0x33;
        public const byte PARAM_ALGORITHM = 0x47;
        public const byte PARAM_AUTO_OFF_TIME = 0x74;
        public const byte PARAM_AUTO_SAVE_MODE = 0x4a;
        public const byte PARAM_BARCODE_PARAM = 0x48;
        /// <summary>
        /// PARAM_BARCODE_POWER and PARAM_MASK_TRUNC both use 0x52.
        /// </summary>
        public const byte PARAM_BARCODE_POWER = 0x52;
        public const byte PARAM_BARCODE_REVISION = 0x4b;
        public const byte PARAM_BARCODE_STATUS = 120;
        public const byte PARAM_BATTERY_PERCENTAGE = 0x5f;
        public const byte PARAM_BATTERY_REMAINS = 0x65;
        public const byte PARAM_BUZZER = 0x62;
        /// <summary>
        /// Holds 49 entries, with 0x52 twice because two PARAM_ constants share it; some PARAM_
        /// codes, such as PARAM_START_Q, PARAM_CW_DELAY and the two profile codes, are not listed.
        /// </summary>
        public static readonly byte[] PARAMS = new byte[] { 
            0x62, 0x63, 0x6c, 0x76, 0x70,
            0x61, 0x67, 0x69, 50, 0x30, 0x31, 0x74, 0x77, 0x73, 0x66, 0x54, 0x41, 0x42, 0x4f, 0x4d, 0x45, 
            0x52, 0x55, 0x6b, 0x65, 0x72, 0x53, 0x49, 0x43, 0x6d, 0x47, 0x4e, 0x58, 0x6a, 100, 0x44, 0x75, 
            0x4c, 70, 0x39, 0x38, 0x52, 0x68, 0x23, 0x4b, 0x48, 0x6f, 0x78, 0x33
         };
        public const byte PARAM_COMM_TYPE = 0x23;
        public const byte PARAM_CONTINUOUS_MODE = 0x63;
        public const byte PARAM_CURRENT_PROFILE = 0x34;
        public const byte PARAM_CW_DELAY = 0x36;
        public const byte PARAM_DEFAULT_PROFILE = 0x35;
        public const byte PARAM_DISPLAY_OFF_TIME = 0x79;
        public const byte PARAM_EPC_MASK = 100;
        public const byte PARAM_EPC_MASK_DATA = 0x44;
        public const byte PARAM_EPC_MASK_MODE = 0x75;
        public const byte PARAM_EXTEND = 0x26;
        public const byte PARAM_FIRMWARE_VERSION = 0x76;
        public const byte PARAM_IDLE_TIME = 0x30;
        public const byte PARAM_INVENTORY_SESSION = 0x73;
        public const byte PARAM_INVENTORY_TIME = 50;
        public const byte PARAM_KEY_ACTION = 0x6b;
        public const byte PARAM_LBT = 0x4c;
        public const byte PARAM_LBT_FREQUENCY = 70;
        public const byte PARAM_LBT_MASK = 0x39;
        public const byte PARAM_LIMIT_TAG_COUNT = 0x6c;
        public const byte PARAM_MASK = 0x4d;
        public const byte PARAM_MASK_ACTION = 0x41;
        public const byte PARAM_MASK_BANK = 0x42;
        public const byte PARAM_MASK_OFFSET = 0x4f;
        public const byte PARAM_MASK_TARGET = 0x54;
        public const byte PARAM_MASK_TRUNC = 0x52;
        public const byte PARAM_MASK_USERD = 0x45;
        public const byte PARAM_MAX_Q = 0x58;
        public const byte PARAM_MIN_Q = 0x4e;
        public const byte PARAM_OPERATION_MODE = 0x6f;
        public const byte PARAM_OPERATION_TIME = 0x69;
        public const byte PARAM_POWER_GAIN = 0x70;
        public const byte PARAM_POWER_GAIN_RANGE = 0x61;
        public const byte PARAM_REGION = 0x67;
        public const byte PARAM_REGISTER = 0x6a;
        public const byte PARAM_REMOTE_MODE = 0x68;
        public const byte PARAM_REPORT_MODE = 0x6d;
        public const byte PARAM_REPORT_RSSI = 0x38;
        public const byte PARAM_RFID_VERSION = 0x56;
        public const byte PARAM_SAME_TAG_REPORT_TIME = 0x31;
        public const byte PARAM_SELECTION_FLAG = 0x55;
        public const byte PARAM_SERIAL_NUMBER = 0x53;
        public const byte PARAM_SESSION_FLAG = 0x66;
        public const byte PARAM_START_Q = 0x51;
        public const byte PARAM_STORED_MODE = 0x49;
        public const byte PARAM_STORED_TAG_COUNT = 0x43;
        public const byte PARAM_TAG_TYPE = 0x3d;
        public const byte PARAM_TIME = 0x72;
        /// <summary>
        /// Gathers CMD_EVENT and the five codes ending in _ACK, and none of the request codes.
        /// </summary>
        public static readonly byte[] RES_CMD = new byte[] { 0x65, 0x57, 0x52, 0x41, 0x44, 0x45 };
    }
}
