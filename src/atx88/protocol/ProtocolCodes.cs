using com.draderio.lib.protocol;

namespace com.draderio.lib.atx88.protocol
{
    /// <summary>
    /// Command bytes of the requests ATDeviceATx88 sends.
    /// </summary>
    public static class CommandType
    {
        public const byte REQUEST = Constant.CMD_GET_PARAM;
        public const byte COMMAND = Constant.CMD_SET_PARAM;
        public const byte EXTENSION = Constant.CMD_DEBUG;
    }

    /// <summary>
    /// Sub bytes of the device parameters; FACTORY and CONFIG go with CommandType.EXTENSION.
    /// </summary>
    public static class ParamType
    {
        public const byte VERSION = Constant.PARAM_FIRMWARE_VERSION;
        public const byte BUZZER = Constant.PARAM_BUZZER;
        public const byte DISPLAY_OFF_TIME = Constant.PARAM_DISPLAY_OFF_TIME;
        public const byte AUTO_OFF_TIME = Constant.PARAM_AUTO_OFF_TIME;
        public const byte EXTENSION = Constant.PARAM_EXTEND;
        public const byte KEY_ACTION = Constant.PARAM_KEY_ACTION;
        public const byte BATTERY_REMAINS = Constant.PARAM_BATTERY_REMAINS;
        public const byte BATTERY_PERCENT = Constant.PARAM_BATTERY_PERCENTAGE;
        public const byte TIME = Constant.PARAM_TIME;
        public const byte SERIAL_NUMBER = Constant.PARAM_SERIAL_NUMBER;
        public const byte STORED_MODE = Constant.PARAM_STORED_MODE;
        public const byte AUTO_SAVE = Constant.PARAM_AUTO_SAVE_MODE;
        public const byte STORED_COUNT = Constant.PARAM_STORED_TAG_COUNT;
        public const byte REGISTER = Constant.PARAM_REGISTER;
        public const byte BARCODE_POWER = Constant.PARAM_BARCODE_POWER;
        public const byte BARCODE_STATE = Constant.PARAM_BARCODE_STATUS;
        public const byte OPERATION_MODE = Constant.PARAM_OPERATION_MODE;
        public const byte REMOTE_MODE = Constant.PARAM_REMOTE_MODE;
        public const byte COMM_TYPE = Constant.PARAM_COMM_TYPE;
        public const byte FACTORY = Constant.DEBUG_FACTORY_GET_CRC;
        public const byte CONFIG = Constant.DEBUG_CONFIG;
    }

    /// <summary>
    /// Command bytes ATDeviceATx88.onEvent dispatches on: action replies and events.
    /// </summary>
    public static class ActProtocolType
    {
        public const byte COMMAND = Constant.CMD_ACTION_ACK;
        public const byte EVENT = Constant.CMD_EVENT;
    }

    /// <summary>
    /// Event sub bytes ATDeviceATx88 handles itself.
    /// </summary>
    public static class ActProtocolEvent
    {
        public const byte EVENT_KEY = Constant.EVENT_REMOTE_KEY;
        public const byte EVENT_MODE_OPERATION = Constant.EVENT_OPERATON_MODE_CHANGED;
    }

    /// <summary>
    /// Codes ATProtocolATx88 passes to its listener; they equal ActProtocolType so the device
    /// dispatches them.
    /// </summary>
    public static class ProtocolEvents
    {
        public const byte PROTOCOL_ACTION_STOPPED = ActProtocolType.COMMAND;
        public const byte PROTOCOL_EVENTS = ActProtocolType.EVENT;
    }
}
