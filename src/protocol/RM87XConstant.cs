/*
 * Byte codes kept in RM87XConstant: the four antenna ports are distinct single bits, 1, 2, 4 and
 * 8, so they can be ORed into one value, lock types run from 0 to 3, and memory banks run from 0
 * to 5.
 */
namespace com.draderio.lib.protocol
{
    public class RM87XConstant
    {
        public const byte CMD_ANTENNA = 0x80;
        public const byte CMD_GET_POWERGAIN = 0x65;
        public const byte CMD_GET_POWERGAIN_RANGE = 0x68;
        public const byte CMD_SET_POWERGAIN = 3;
        public const byte PARAM_ANT_PORT1 = 1;
        public const byte PARAM_ANT_PORT2 = 2;
        public const byte PARAM_ANT_PORT3 = 4;
        public const byte PARAM_ANT_PORT4 = 8;
        public const byte PARAM_LOCK_TYPE_LOCK = 0;
        public const byte PARAM_LOCK_TYPE_PERMALOCK = 2;
        public const byte PARAM_LOCK_TYPE_PERMAUNLOCK = 3;
        public const byte PARAM_LOCK_TYPE_UNLOCK = 1;
        /// <summary>
        /// The bank codes cover TID, EPC, user and both passwords, and 0 is PARAM_MEMBANK_ALL.
        /// </summary>
        public const byte PARAM_MEMBANK_ACCPWD = 4;
        public const byte PARAM_MEMBANK_ALL = 0;
        public const byte PARAM_MEMBANK_EPC = 2;
        public const byte PARAM_MEMBANK_KILLPWD = 5;
        public const byte PARAM_MEMBANK_TID = 1;
        public const byte PARAM_MEMBANK_USER = 3;
    }
}
