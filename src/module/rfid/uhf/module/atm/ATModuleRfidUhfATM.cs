/*
 * Drives one kind of UHF RFID module through an IProtocol. Most public methods turn their
 * arguments into a short comma-separated text and send it either as an action (CMD_ACTION) or as a
 * parameter get or set (CMD_GET_PARAM or CMD_SET_PARAM), then check the response code. Actions
 * return the ResultCode to the caller, while parameter methods throw ATException on a non-zero
 * code. Results that arrive later come in through PumpEvent, which parses tag reads, access
 * results and power changes and hands them to mListener. The only state shared between the two
 * paths is mIsReportRssi: it starts false and changes only in getReportRssi and setReportRssi, so
 * PumpEvent ignores RSSI fields until one of those has succeeded.
 */
using com.draderio.lib.diagnostics;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.protocol;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.converts;
using com.draderio.lib.util.diagnotics;
using System;
using System.Collections.Generic;
using Version = com.draderio.lib.util.Version;

namespace com.draderio.lib.module.rfid.uhf.module.atm
{

    /// <summary>
    /// The class is sealed and its members are declared with new rather than override, except
    /// PumpEvent. A caller holding a base-typed reference therefore runs the base versions, and
    /// must hold an ATModuleRfidUhfATM to reach the methods below.
    /// </summary>
    public sealed class ATModuleRfidUhfATM : ATModuleRfidUhf
    {
        /// <summary>
        /// Set when the module was last told, or last reported, that RSSI reporting is above zero.
        /// PumpEvent reads it to decide whether the fields after the EPC are rssi, snr and pp. If
        /// it is false while the module sends those fields, tag reads skip them, and a ReadMemory
        /// access result appends them to its data.
        /// </summary>
        private bool mIsReportRssi;
        /// <summary>
        /// Number of characters in each data chunk. writeMemory and blockWrite count words as
        /// ceil(characters / 4) and left-pad the text to a multiple of 4 before splitting it.
        /// </summary>
        private static int NIBBLE_UNIT = 4;

        /// <summary>
        /// The base receives type, protocol and listener. getProtocol(), mListener, mTimeout, TAG
        /// and LEVEL are not declared in this class and come from it.
        /// </summary>
        public ATModuleRfidUhfATM(ModuleRfidUhfType type, IProtocol protocol, IModuleRfidUhfEventListener listener) : base(type, protocol, listener)
        {
            // TAG is the prefix of every log line written here, so it is set before any method can
            // log.
            TAG = typeof(ATModuleRfidUhfATM).Name;
            // RSSI parsing starts off and turns on only after getReportRssi or setReportRssi sees
            // a value above zero.
            mIsReportRssi = false;
        }

        #region Action Function

        /// <summary>
        /// Starts an inventory by sending ACT_INVENTORY with no parameter. No tag data is read from
        /// this response; PumpEvent is where 'T' and 'F' events become onReadTag calls.
        /// </summary>
        public new ResultCode inventory()
        {
            // Action commands use a fixed timeout of 1000 instead of mTimeout, so changing
            // mTimeout does not affect any of them.
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_INVENTORY, null, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. inventory() - Failed to send action [{0}]", new object[1]
                {
                    response.getCode().toString()
                });
                // Failures are returned, not thrown, unlike the parameter methods further down. A
                // caller that ignores the result never learns the command was refused.
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. inventory()");
            // Literal 0 converts implicitly to ResultCode, and it is the success value every check
            // in this class compares against.
            return 0;
        }

        /// <summary>
        /// Sends bank in decimal and offset and length in lowercase hex. Bank 1, offset 2, length 6
        /// gives "1,2,6", and bank 1, offset 32, length 16 gives "1,20,10". Only the send status is
        /// returned; PumpEvent gathers memory data for ActionType.ReadMemory access results.
        /// </summary>
        public new ResultCode readMemory(int bank, int offset, int length)
        {
            byte[] parameter = BitConvert.toBytes(string.Format("{0},{1:x},{2:x}", bank, offset, length));
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_READ_MEMORY, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. readMemory({0}, {1}, {2}) - Failed to send action [{3}]", new object[4]
                {
                    bank,
                    offset,
                    length,
                    response.getCode().toString()
                });
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. readMemory({0}, {1}, {2})", bank, offset, length);
            return 0;
        }

        /// <summary>
        /// Writes value, counted in groups of four characters, to bank at offset. The text sent is
        /// decimal bank, hex offset, hex word count, then one four-character chunk per word.
        /// Example: bank 1, offset 2, value "12 345" has 5 characters once spaces go. That gives 2
        /// words, the header "1,2,2", the padded value "00012345", and the final text
        /// "1,2,2,0001,2345".
        /// </summary>
        public new ResultCode writeMemory(int bank, int offset, string value)
        {
            // A null or empty value returns InvalidParameter before any I/O. A value made only of
            // spaces passes this check, counts as zero words, and sends just the header.
            if (string.IsNullOrEmpty(value))
            {
                ATLog.e(TAG, "ERROR. writeMemory({0}, {1}, [{2}]) - Failed to invalid parameter [{3}]", new object[4]
                {
                    bank,
                    offset,
                    value,
                    ResultCode.InvalidParameter.toString()
                });
                return ResultCode.InvalidParameter;
            }
            // Spaces are ignored when counting, and the division rounds up so a partial group
            // still counts as one word. 9 characters give ceil(9 / 4) = 3 words.
            int words = (int)Math.Ceiling((double)value.Replace(" ", "").Length / (double)NIBBLE_UNIT);
            // offset and words use {:x}, so offset 32 appears as "20" and 20 words appear as "14".
            string str = string.Format("{0},{1:x},{2:x}", bank, offset, words);
            // Spaces are removed from value here, so the chunks hold only the characters that were
            // counted above.
            value = string.Format("{0:d" + string.Format("{0}", words * NIBBLE_UNIT) + "}", value).Replace(" ", "");
            // remainder is how far the length is past a multiple of four. For 5 characters it is
            // 1, so three zeros are added.
            int remainder = value.Length % NIBBLE_UNIT;
            // Padding goes on the left, so the right-hand characters keep their positions and only
            // the first chunk gains zeros. "123456" becomes "00123456" and is sent as 0012,3456.
            if (remainder != 0)
                value = StringUtil.padLeft(value, value.Length + (NIBBLE_UNIT - remainder), '0');
            // One comma-separated four-character chunk is appended per word. This needs the value
            // length to be exactly words times four, which the padding above ensures.
            for (int index = 0; index < words; ++index)
                str = str + "," + value.Substring(index * NIBBLE_UNIT, NIBBLE_UNIT);
            // The text is converted to bytes only after every chunk is appended, so the header and
            // the data travel as one parameter.
            byte[] parameter = BitConvert.toBytes(str);
            // blockWrite builds the same text and differs only in sending ACT_BLOCK_WRITE.
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_WRITE_MEMORY, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. writeMemory({0}, {1}, [{2}]) - Failed to send action [{3}]", new object[4]
                {
                    bank,
                    offset,
                    value,
                    response.getCode().toString()
                });
                return response.getCode();
            }
            // The log shows the padded, space-free value, not the caller's original text.
            ATLog.i(TAG, LEVEL, "INFO. writeMemory({0}, {1}, [{2}])", bank, offset, value);
            return 0;
        }

        /// <summary>
        /// Sends action and mask as lowercase hex of at least two digits, separated by a comma.
        /// Action 3 and mask 12 become "03,0c". Because x2 sets a minimum width, a value above 255
        /// produces more digits. Neither argument is checked before sending.
        /// </summary>
        public new ResultCode Lock(int action, int mask)
        {
            byte[] parameter = BitConvert.toBytes(string.Format("{0:x2},{1:x2}", action, mask));
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_LOCK, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. lock({0:x2}, {1:x2}) - Failed to send action [{2}]", new object[3]
                {
                    action,
                    mask,
                    response.getCode().toString()
                });
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. lock({0:x2}, {1:x2})", action, mask);
            return 0;
        }

        /// <summary>
        /// Uses the same text format as Lock but sends ACT_PERMA_LOCK. Action 10 and mask 1 give
        /// "0a,01".
        /// </summary>
        public new ResultCode permaLock(int action, int mask)
        {
            byte[] parameter = BitConvert.toBytes(string.Format("{0:x2},{1:x2}", action, mask));
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_PERMA_LOCK, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. permaLock({0:x2}, {1:x2}) - Failed to send action [{2}]", new object[3]
                {
                    action,
                    mask,
                    response.getCode().toString()
                });
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. permaLock({0:x2}, {1:x2})", action, mask);
            return 0;
        }

        /// <summary>
        /// Builds exactly the same parameter text as writeMemory: bank, hex offset, hex word count,
        /// then four-character chunks padded on the left with zeros. It sends the text as
        /// ACT_BLOCK_WRITE. The two methods share no helper, so each carries its own copy of the
        /// chunking steps.
        /// </summary>
        public new ResultCode blockWrite(int bank, int offset, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                ATLog.e(TAG, "ERROR. blockWrite({0}, {1}, [{2}]) - Failed to invalid parameter [{3}]", new object[4]
                {
                    bank,
                    offset,
                    value,
                    ResultCode.InvalidParameter.toString()
                });
                return ResultCode.InvalidParameter;
            }
            // Example: "ABCDEFGH" has 8 characters, which gives 2 words, remainder 0 and no
            // padding. For bank 3 and offset 0 the text sent is "3,0,2,ABCD,EFGH".
            int words = (int)Math.Ceiling((double)value.Replace(" ", "").Length / (double)NIBBLE_UNIT);
            string str = string.Format("{0},{1:x},{2:x}", bank, offset, words);
            value = string.Format("{0:d" + string.Format("{0}", words * NIBBLE_UNIT) + "}", value).Replace(" ", "");
            int remainder = value.Length % NIBBLE_UNIT;
            if (remainder != 0)
                value = StringUtil.padLeft(value, value.Length + (NIBBLE_UNIT - remainder), '0');
            // Each pass takes characters index*4 through index*4+3. The padding above keeps the
            // last Substring within the string.
            for (int index = 0; index < words; ++index)
                str = str + "," + value.Substring(index * NIBBLE_UNIT, NIBBLE_UNIT);
            byte[] parameter = BitConvert.toBytes(str);
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_BLOCK_WRITE, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. blockWrite({0}, {1}, [{2}]) - Failed to send action [{3}]", new object[4]
                {
                    bank,
                    offset,
                    value,
                    response.getCode().toString()
                });
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. blockWrite({0}, {1}, [{2}])", bank, offset, value);
            return 0;
        }

        /// <summary>
        /// Uses the readMemory format: decimal bank, then offset and length in lowercase hex. Bank
        /// 3, offset 0, length 12 gives "3,0,c".
        /// </summary>
        public new ResultCode blockErase(int bank, int offset, int length)
        {
            byte[] parameter = BitConvert.toBytes(string.Format("{0},{1:x},{2:x}", bank, offset, length));
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_BLOCK_ERASE, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. blockErase({0}, {1}, {2}) - Failed to send action [{3}]", new object[4]
                {
                    bank,
                    offset,
                    length,
                    response.getCode().toString()
                });
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. blockErase({0}, {1}, {2})", bank, offset, length);
            return 0;
        }

        /// <summary>
        /// Rejects a null or empty password with InvalidParameter before any I/O. Otherwise it
        /// sends ACT_KILL with the password text as the only parameter.
        /// </summary>
        public new ResultCode kill(string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                ATLog.e(TAG, "ERROR. kill([{0}]) - Failed to invalid parameter [{1}]", new object[2]
                {
                    password,
                    ResultCode.InvalidParameter.toString()
                });
                return ResultCode.InvalidParameter;
            }
            // The password text is sent as given, with no length or hex check. It is not written
            // to the logs.
            byte[] parameter = BitConvert.toBytes(password);
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_KILL, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. kill() - Failed to send action [{0}]", new object[1]
                {
                    response.getCode().toString()
                });
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. kill()");
            return 0;
        }

        /// <summary>
        /// Uses post instead of send. post returns a ResultCode directly and takes no timeout
        /// argument, so no Response object is read here.
        /// </summary>
        public new ResultCode stopAction()
        {
            ResultCode code = 0;
            // code is assigned and tested in one expression. A non-zero value is logged and
            // returned unchanged.
            if ((code = getProtocol().post(Constant.CMD_ACTION, Constant.ACT_STOP_OPERATION, null)) != 0)
            {
                ATLog.e(TAG, "ERROR. stopAction() - Failed to send action [{0}]", new object[1]
                {
                    code.toString()
                });
                return code;
            }
            ATLog.i(TAG, LEVEL, "INFO. stopAction()");
            return 0;
        }

        #endregion

        #region Common Function

        /// <summary>
        /// Reads PARAM_RFID_VERSION and returns the reply bytes as text. A non-zero code throws
        /// ATException carrying that code, which is how every parameter getter and setter below
        /// reports failure.
        /// </summary>
        public new String getVersion()
        {

            string value = "";
            // Parameter requests use the inherited mTimeout, so they can be tuned without touching
            // the action commands.
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_RFID_VERSION, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getRfidVersion() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toString(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getRfidVersion() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Reads PARAM_CONTINUOUS_MODE and decodes it with BitConvert.toInteger. Most integer
        /// parameters below follow this same pattern: request with no parameter, check the code,
        /// convert, log.
        /// </summary>
        public new int getContinuousMode()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_CONTINUOUS_MODE, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setContinuousMode() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getContinuousMode() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Encodes value with the int overload of BitConvert.toBytes and writes
        /// PARAM_CONTINUOUS_MODE. There is no range check here; a refused value shows up only as a
        /// non-zero code turned into ATException.
        /// </summary>
        public new void setContinuousMode(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_CONTINUOUS_MODE, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setContinuousMode({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setContinuousMode({0})", value);
        }

        /// <summary>
        /// Reads PARAM_LIMIT_TAG_COUNT as an integer with the same get, check and convert pattern.
        /// </summary>
        public new int getLimitTagCount()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_LIMIT_TAG_COUNT, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getLimitTagCount() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getLimitTagCount() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes PARAM_LIMIT_TAG_COUNT. The value passes through unchecked, so zero or negative
        /// numbers reach the module as given.
        /// </summary>
        public new void setLimitTagCount(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_LIMIT_TAG_COUNT, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setLimitTagCount({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setLimitTagCount({0})", value);
        }

        /// <summary>
        /// Reads the current PARAM_POWER_GAIN. setPowerGain writes the same parameter, and
        /// getPowerGainRange gives the minimum and maximum the module reports.
        /// </summary>
        public new int getPowerGain()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_POWER_GAIN, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getPowerGain() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.e(TAG, "INFO. getPowerGain() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// The new gain is not compared with getPowerGainRange here. A power change reported by the
        /// module reaches the listener through PumpEvent's 'p' case, not through this method.
        /// </summary>
        public new void setPowerGain(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_POWER_GAIN, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setPowerGain({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setPowerGain({0})", value);
        }

        /// <summary>
        /// Parses a reply of the form "min,max". Each part is trimmed before Convert.ToInt32, so
        /// "0, 300" gives Key 0 and Value 300. Fields after the second are ignored.
        /// </summary>
        public new KeyValuePair<int, int> getPowerGainRange()
        {

            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_POWER_GAIN_RANGE, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getPowerGainRange() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }

            // Any parse failure is caught and rethrown as ATException(InvalidResponseData), so
            // callers see one error kind for a malformed reply. Failures include fewer than two
            // fields, non-numeric text or a value beyond int.
            try
            {
                String[] values = BitConvert.toString(response.getData()).Split(",".ToCharArray());
                int min = Convert.ToInt32(values[0].Trim());
                int max = Convert.ToInt32(values[1].Trim());
                KeyValuePair<int, int> value = new KeyValuePair<int, int>(min, max);
                ATLog.i(TAG, LEVEL, "INFO. getPowerGainRange() - [{0}, {1}]", value.Key, value.Value);
                return value;
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getPowerGainRange() - Failed to Invalid response data [{0}]", ResultCode.InvalidResponseData.toString());
                throw new ATException(ResultCode.InvalidResponseData);
            }
        }

        /// <summary>
        /// Reads PARAM_OPERATION_TIME as an integer. Nothing here converts units; the number is
        /// returned as the module sends it.
        /// </summary>
        public new int getOperationTime()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_OPERATION_TIME, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getOperationTime() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getOperationTime() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_OPERATION_TIME. On a non-zero code it throws, and no local state changes,
        /// so a retry sends the same request again.
        /// </summary>
        public new void setOperationTime(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_OPERATION_TIME, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setOperationTime({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setOperationTime({0})", value);
        }

        /// <summary>
        /// Reads PARAM_INVENTORY_TIME with the standard get, check and convert sequence.
        /// </summary>
        public new int getInventoryTime()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_INVENTORY_TIME, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getInventoryTime() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getInventoryTime() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_INVENTORY_TIME with the standard integer encoding.
        /// </summary>
        public new void setInventoryTime(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_INVENTORY_TIME, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setInventoryTime({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setInventoryTime({0})", value);
        }

        /// <summary>
        /// Reads PARAM_IDLE_TIME as an integer.
        /// </summary>
        public new int getIdleTime()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_IDLE_TIME, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getIdleTime() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getIdleTime() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_IDLE_TIME. Like the other setters it returns nothing, so success is the
        /// absence of an ATException.
        /// </summary>
        public new void setIdleTime(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_IDLE_TIME, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setIdleTime({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setIdleTime({0})", value);
        }

        /// <summary>
        /// Not available on this module: throws NotSupported at once, with no protocol traffic.
        /// setTagReportTime behaves the same way.
        /// </summary>
        public new int getTagReportTime()
        {

            throw new ATException(ResultCode.NotSupported);
        }

        public new void setTagReportTime(int value)
        {

            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// Returns the stored password as text. The INFO log records only that the call happened,
        /// never the value.
        /// </summary>
        public new String getAccessPassword()
        {

            string value = "";
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_ACCESS_PASSWORD, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getAccessPassword() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toString(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getAccessPassword()");
            return value;

        }

        /// <summary>
        /// value goes through the string overload of BitConvert.toBytes. Unlike kill, there is no
        /// null or empty check before sending, and the logs omit the value.
        /// </summary>
        public new void setAccessPassword(String value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_ACCESS_PASSWORD, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setAccessPassword() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setAccessPassword()");
        }

        /// <summary>
        /// Reads PARAM_REGION as an integer.
        /// </summary>
        public new int getRegion()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_REGION, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getRegion() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getRegion() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_REGION. No list of allowed values is checked locally.
        /// </summary>
        public new void setRegion(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_REGION, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setRegion({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setRegion({0})", value);
        }

        /// <summary>
        /// Reads PARAM_INVENTORY_SESSION as an integer; its log lines use the name getSessionType.
        /// </summary>
        public new int getSessionTarget()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_INVENTORY_SESSION, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getSessionType() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getSessionType() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_INVENTORY_SESSION; setSessionType is the name used in its logs.
        /// </summary>
        public new void setSessionTarget(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_INVENTORY_SESSION, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setSessionType({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setSessionType({0})", value);
        }

        /// <summary>
        /// Reads PARAM_SESSION_FLAG. setSessionFlag writes the same parameter.
        /// </summary>
        public new int getSessionFalg()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_SESSION_FLAG, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getSessionFalg() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getSessionFalg() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_SESSION_FLAG with the standard integer encoding.
        /// </summary>
        public new void setSessionFlag(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_SESSION_FLAG, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setSessionFlag({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setSessionFlag({0})", value);
        }

        /// <summary>
        /// A per-slot getter: it sends index as the parameter and expects the reply "index,value".
        /// The echoed index must equal the one requested. Asking for 2 and getting "2,1" returns 1,
        /// while "3,1" is rejected.
        /// </summary>
        public new int getMask6cTarget(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_MASK_TARGET, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getMask6cTarget({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }

            try
            {
                String[] values = BitConvert.toString(response.getData()).Split(",".ToCharArray());
                // The ATException(InvalidResponseIndex) thrown here sits inside the try. The
                // general catch below replaces it, so the caller receives InvalidResponseData and
                // the index mismatch appears only in the log.
                if (Convert.ToInt32(values[0].Trim()) != index)
                {
                    ATLog.e(TAG, "ERROR. getMask6cTarget({0}) - Failed to Invalid response Index [{1}]", index, ResultCode.InvalidResponseIndex.toString());
                    throw new ATException(ResultCode.InvalidResponseIndex);
                }
                value = Convert.ToInt32(values[1].Trim());
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getMask6cTarget({0}) - Failed to Invalid response data [{1}]", index, ResultCode.InvalidResponseData.toString());
                throw new ATException(ResultCode.InvalidResponseData);
            }
            ATLog.i(TAG, LEVEL, "INFO. getMask6cTarget({0}) - [{1}]", index, value);
            return value;
        }

        /// <summary>
        /// Writes "index,value" in decimal; index 2 with value 1 becomes "2,1". The matching getter
        /// expects the same shape back.
        /// </summary>
        public new void setMask6cTarget(int index, int value)
        {

            byte[] _params = BitConvert.toBytes(string.Format("{0},{1}", index, value));
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_MASK_TARGET, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setMask6cTarget({0}, {1}) - Failed to response [{2}]", index, value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setMask6cTarget({0}, {1})", index, value);
        }

        /// <summary>
        /// Uses the same request and echo check as getMask6cTarget, for PARAM_MASK_ACTION.
        /// </summary>
        public new int getMask6cAction(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_MASK_ACTION, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getMask6cAction({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }

            try
            {
                String[] values = BitConvert.toString(response.getData()).Split(",".ToCharArray());
                if (Convert.ToInt32(values[0].Trim()) != index)
                {
                    ATLog.e(TAG, "ERROR. getMask6cAction({0}) - Failed to Invalid response Index [{1}]", index, ResultCode.InvalidResponseIndex.toString());
                    throw new ATException(ResultCode.InvalidResponseIndex);
                }
                value = Convert.ToInt32(values[1].Trim());
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getMask6cAction({0}) - Failed to Invalid response data [{1}]", index, ResultCode.InvalidResponseData.toString());
                throw new ATException(ResultCode.InvalidResponseData);
            }
            ATLog.i(TAG, LEVEL, "INFO. getMask6cAction({0}) - [{1}]", index, value);
            return value;
        }

        /// <summary>
        /// Writes "index,value" to PARAM_MASK_ACTION. Only the module's response code can refuse an
        /// index outside its slot range.
        /// </summary>
        public new void setMask6cAction(int index, int value)
        {

            byte[] _params = BitConvert.toBytes(string.Format("{0},{1}", index, value));
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_MASK_ACTION, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setMask6cAction({0}, {1}) - Failed to response [{2}]", index, value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setMask6cAction({0}, {1})", index, value);
        }

        /// <summary>
        /// Uses the same per-slot echo check, for PARAM_MASK_BANK. The second field of the reply is
        /// the returned value.
        /// </summary>
        public new int getMask6cBank(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_MASK_BANK, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getMask6cBank({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }

            try
            {
                String[] values = BitConvert.toString(response.getData()).Split(",".ToCharArray());
                if (Convert.ToInt32(values[0].Trim()) != index)
                {
                    ATLog.e(TAG, "ERROR. getMask6cBank({0}) - Failed to Invalid response Index [{1}]", index, ResultCode.InvalidResponseIndex.toString());
                    throw new ATException(ResultCode.InvalidResponseIndex);
                }
                value = Convert.ToInt32(values[1].Trim());
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getMask6cBank({0}) - Failed to Invalid response data [{1}]", index, ResultCode.InvalidResponseData.toString());
                throw new ATException(ResultCode.InvalidResponseData);
            }
            ATLog.i(TAG, LEVEL, "INFO. getMask6cBank({0}) - [{1}]", index, value);
            return value;

        }

        /// <summary>
        /// Writes "index,value" to PARAM_MASK_BANK in decimal.
        /// </summary>
        public new void setMask6cBank(int index, int value)
        {

            byte[] _params = BitConvert.toBytes(string.Format("{0},{1}", index, value));
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_MASK_BANK, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setMask6cBank({0}, {1}) - Failed to response [{2}]", index, value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setMask6cBank({0}, {1})", index, value);
        }

        /// <summary>
        /// Uses the same per-slot pattern for PARAM_MASK_OFFSET. A reply missing its second field
        /// throws IndexOutOfRange, which becomes InvalidResponseData.
        /// </summary>
        public new int getMask6cOffset(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_MASK_OFFSET, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getMask6cOffset({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }

            try
            {
                String[] values = BitConvert.toString(response.getData()).Split(",".ToCharArray());
                if (Convert.ToInt32(values[0].Trim()) != index)
                {
                    ATLog.e(TAG, "ERROR. getMask6cOffset({0}) - Failed to Invalid response Index [{1}]", index, ResultCode.InvalidResponseIndex.toString());
                    throw new ATException(ResultCode.InvalidResponseIndex);
                }
                value = Convert.ToInt32(values[1].Trim());
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getMask6cOffset({0}) - Failed to Invalid response data [{1}]", index, ResultCode.InvalidResponseData.toString());
                throw new ATException(ResultCode.InvalidResponseData);
            }
            ATLog.i(TAG, LEVEL, "INFO. getMask6cOffset({0}) - [{1}]", index, value);
            return value;
        }

        /// <summary>
        /// Writes "index,value" to PARAM_MASK_OFFSET. The offset is sent unchanged, unlike
        /// addEpcMask's adjusted offset.
        /// </summary>
        public new void setMask6cOffset(int index, int value)
        {

            byte[] _params = BitConvert.toBytes(string.Format("{0},{1}", index, value));
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_MASK_OFFSET, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setMask6cOffset({0}, {1}) - Failed to response [{2}]", index, value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setMask6cOffset({0}, {1})", index, value);
        }

        /// <summary>
        /// The reply is "index,pattern,length". The trimmed pattern is returned as Key and the
        /// length as Value, so "1, 3000, 16" for index 1 gives Key "3000" and Value 16. The same
        /// echo check as the other mask getters applies.
        /// </summary>
        public new KeyValuePair<string, int> getMask6cPattern(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            KeyValuePair<string, int> value;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_MASK, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getMask6cPattern({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }

            try
            {
                String[] values = BitConvert.toString(response.getData()).Split(",".ToCharArray());
                if (Convert.ToInt32(values[0].Trim()) != index)
                {
                    ATLog.e(TAG, "ERROR. getMask6cPattern({0}) - Failed to Invalid response Index [{1}]", index, ResultCode.InvalidResponseIndex.toString());
                    throw new ATException(ResultCode.InvalidResponseIndex);
                }
                int length = Convert.ToInt32(values[2].Trim());
                value = new KeyValuePair<string, int>(values[1].Trim(), length);
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getMask6cPattern({0}) - Failed to Invalid response data [{1}]", index, ResultCode.InvalidResponseData);
                throw new ATException(ResultCode.InvalidResponseData);
            }
            ATLog.i(TAG, LEVEL, "INFO. getMask6cPattern({0}) - [{1}]", index, value);
            return value;

        }

        /// <summary>
        /// Sends index, pattern and length in one text, e.g. index 0, pattern "3000", length 16
        /// gives "0,3000,16". The pattern is not checked against length here.
        /// </summary>
        public new void setMask6cPattern(int index, String pattern, int length)
        {

            byte[] _params = BitConvert.toBytes(string.Format("{0},{1},{2}", index, pattern, length));
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_MASK, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setMask6cPattern({0}, [{1}], {2}) - Failed to response [{3}]", index, pattern, length, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setMask6cPattern({0}, [{1}], {2})", index, pattern, length);
        }

        /// <summary>
        /// Reads a per-slot value from PARAM_MASK_USERD with the same echo check. setMask6cUsed
        /// writes "index,value" to it.
        /// </summary>
        public new int getMask6cUsed(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_MASK_USERD, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getMask6cUsed({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }

            try
            {
                String[] values = BitConvert.toString(response.getData()).Split(",".ToCharArray());
                if (Convert.ToInt32(values[0].Trim()) != index)
                {
                    ATLog.e(TAG, "ERROR. getMask6cUsed({0}) - Failed to Invalid response Index [{1}]", index, ResultCode.InvalidResponseIndex.toString());
                    throw new ATException(ResultCode.InvalidResponseIndex);
                }
                value = Convert.ToInt32(values[1].Trim());
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getMask6cUsed({0}) - Failed to Invalid response data [{1}]", index, ResultCode.InvalidResponseData.toString());
                throw new ATException(ResultCode.InvalidResponseData);
            }
            ATLog.i(TAG, LEVEL, "INFO. getMask6cUsed({0}) - [{1}]", index, value);
            return value;
        }

        /// <summary>
        /// Writes "index,value" to PARAM_MASK_USERD in decimal.
        /// </summary>
        public new void setMask6cUsed(int index, int value)
        {

            byte[] _params = BitConvert.toBytes(string.Format("{0},{1}", index, value));
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_MASK_USERD, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setMask6cUsed({0}, {1}) - Failed to response [{2}]", index, value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setMask6cUsed({0}, {1})", index, value);
        }

        /// <summary>
        /// Reads PARAM_SELECTION_FLAG as an integer.
        /// </summary>
        public new int getSelectFalg()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_SELECTION_FLAG, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getSelectFalg() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getSelectFalg() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes PARAM_SELECTION_FLAG with the standard integer encoding.
        /// </summary>
        public new void setSelectFlag(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_SELECTION_FLAG, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setSelectFlag({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setSelectFlag({0})", value);
        }

        /// <summary>
        /// Returns the decoded integer directly and logs only on failure.
        /// </summary>
        public new int getReportMode()
        {

            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_REPORT_MODE, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getReportMode() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            return BitConvert.toInteger(response.getData());
        }

        /// <summary>
        /// Writes PARAM_REPORT_MODE. This has no effect on mIsReportRssi, which only the RSSI
        /// methods change.
        /// </summary>
        public new void setReportMode(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_REPORT_MODE, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setReportMode({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setReportMode({0})", value);
        }

        /// <summary>
        /// Reads PARAM_ALGORITHM as an integer.
        /// </summary>
        public new int getAlgorithm()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_ALGORITHM, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getAlgorithm() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getAlgorithm() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_ALGORITHM. The start, min and max Q values are set through their own
        /// methods.
        /// </summary>
        public new void setAlgorithm(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_ALGORITHM, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setAlgorithm({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setAlgorithm({0})", value);
        }

        /// <summary>
        /// Start, minimum and maximum Q are three separate parameters. Nothing here checks that min
        /// is no greater than start and start no greater than max, so only the module's response
        /// code can refuse an inconsistent set.
        /// </summary>
        public new int getStartQ()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_START_Q, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getStartQ() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getStartQ() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_START_Q. Each Q setter sends one request, so updating all three takes three
        /// round trips.
        /// </summary>
        public new void setStartQ(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_START_Q, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setStartQ({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setStartQ({0})", value);
        }

        /// <summary>
        /// Reads PARAM_MIN_Q as an integer.
        /// </summary>
        public new int getMinQ()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_MIN_Q, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getMinQ() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getMinQ() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_MIN_Q.
        /// </summary>
        public new void setMinQ(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_MIN_Q, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setMinQ({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setMinQ({0})", value);
        }

        /// <summary>
        /// Reads PARAM_MAX_Q as an integer.
        /// </summary>
        public new int getMaxQ()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_MAX_Q, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getMaxQ() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getMaxQ() - [{0}]", value);
            return value;

        }

        /// <summary>
        /// Writes PARAM_MAX_Q.
        /// </summary>
        public new void setMaxQ(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_MAX_Q, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setMaxQ({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setMaxQ({0})", value);
        }

        /// <summary>
        /// Writes false to PARAM_EPC_MASK, while saveEpcMask writes true to the same parameter.
        /// Entries themselves are added through addEpcMask on PARAM_EPC_MASK_DATA.
        /// </summary>
        public new void clearEpcMask()
        {

            byte[] _params = BitConvert.toBytes(false);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_EPC_MASK, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. clearEpcMask() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. clearEpcMask()");
        }

        /// <summary>
        /// Sends true to PARAM_EPC_MASK; this is the only place that value is written.
        /// </summary>
        public new void saveEpcMask()
        {

            byte[] _params = BitConvert.toBytes(true);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_EPC_MASK, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. saveEpcMask() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. saveEpcMask()");
        }

        /// <summary>
        /// Reads PARAM_EPC_MASK_DATA with no parameter and returns the result as a count.
        /// addEpcMask writes entries to this same parameter id.
        /// </summary>
        public new int getEpcMaskCount()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_EPC_MASK_DATA, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getEpcMaskCount() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getEpcMaskCount() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Reads PARAM_EPC_MASK_MODE as an integer.
        /// </summary>
        public new int getEpcMaskMatchMode()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_EPC_MASK_MODE, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getEpcMaskMatchMode() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getEpcMaskMatchMode() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes PARAM_EPC_MASK_MODE with the standard integer encoding.
        /// </summary>
        public new void setEpcMaskMatchMode(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_EPC_MASK_MODE, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setEpcMaskMatchMode({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setEpcMaskMatchMode({0})", value);
        }

        /// <summary>
        /// Shifts offset down by 16 before sending, and anything at or below 16 becomes 0. So 48 is
        /// sent as 32, while 16 and 10 are both sent as 0. length and pattern pass through
        /// unchanged, giving e.g. "32,16,3000".
        /// </summary>
        public new void addEpcMask(int offset, int length, String pattern)
        {

            if (offset > 16)
            {
                offset -= 16;
            }
            else
            {
                offset = 0;
            }

            byte[] _params = BitConvert.toBytes(string.Format("{0},{1},{2}", offset, length, pattern));
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_EPC_MASK_DATA, _params, mTimeout);
            if (response.getCode() != 0)
            {
                // Error and success logs show the adjusted offset, not the value the caller
                // passed.
                ATLog.e(TAG, "ERROR. addEpcMask({0}, {1}, [{2}]) - Failed to response [{3}]", offset, length, pattern, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. addEpcMask({0}, {1}, [{2}])", offset, length, pattern);
        }

        /// <summary>
        /// Reads entry index from PARAM_EPC_MASK and returns a three-item list: offset as int,
        /// length as int, and pattern as a trimmed string. The reply ",32,16,3000" becomes [32, 16,
        /// "3000"]. The offset is returned as the module reports it; addEpcMask's minus-16 shift is
        /// not undone.
        /// </summary>
        public new List<Object> getEpcMask(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            List<Object> value = null;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_EPC_MASK, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getEpcMask({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }

            try
            {
                String text = BitConvert.toString(response.getData());
                // A leading comma in the response is removed before splitting. An empty response
                // makes text[0] throw, which surfaces as an invalid-response-parameter
                // exception.
                if (text[0] == ',')
                {
                    text = text.Substring(1);
                }
                String[] values = text.Split(",".ToCharArray());
                int offset = Convert.ToInt32(values[0].Trim());
                int length = Convert.ToInt32(values[1].Trim());
                value = new List<Object>();
                value.Add(offset);
                value.Add(length);
                value.Add(values[2].Trim());
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getEpcMask({0}) - Failed to Invalid response data [{1}]", index, ResultCode.InvalidResponseData.toString());
                throw new ATException(ResultCode.InvalidResponseData);
            }
            // value is non-null here, because any failure inside the try throws before this log
            // runs.
            ATLog.i(TAG, LEVEL, "INFO. getEpcMask({0}) - [{1}, {2}, [{3}]]", index, value[0], value[1], value[2]);
            return value;
        }

        /// <summary>
        /// Besides returning the module's value, this refreshes mIsReportRssi. Calling it after
        /// connecting lets PumpEvent parse RSSI fields from a module that already has reporting on.
        /// </summary>
        public new int getReportRssi()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_REPORT_RSSI, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getReportRssi() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            // Any positive value counts as on; 0 and negative values mean off.
            mIsReportRssi = value > 0;
            ATLog.i(TAG, LEVEL, "INFO. getReportRssi() - [{0}]", value);
            return value;

        }

        public new void setReportRssi(int value)
        {

            byte[] _params = BitConvert.toBytes(value);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_REPORT_RSSI, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setReportRssi({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            // The flag changes only after the module accepts the setting. On failure, ATException
            // leaves the old flag in place.
            mIsReportRssi = value > 0;
            ATLog.i(TAG, LEVEL, "INFO. setReportRssi({0})", value);
        }

        /// <summary>
        /// Reads PARAM_LBT and decodes the reply with BitConvert.toLong using 16, matching the hex
        /// text setFreqTable sends. The log prints the result as 13 uppercase hex digits.
        /// </summary>
        public new long getFreqTable()
        {

            long value = 0L;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_LBT, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getFreqTable() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toLong(response.getData(), 16);
            ATLog.i(TAG, LEVEL, "INFO. getFreqTable() - [0x{0:X13}]", value);
            return value;
        }

        /// <summary>
        /// Formats value as at least 13 uppercase hex digits with leading zeros, so 0x1F becomes
        /// "000000000001F". Thirteen digits cover 52 bits; a larger value produces more digits.
        /// </summary>
        public new void setFreqTable(long value)
        {

            byte[] _params = BitConvert.toBytes(string.Format("{0:X13}", value));
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_LBT, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setFreqTable({0:X13}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setFreqTable(0x{0:X13})", value);
        }

        /// <summary>
        /// Reads PARAM_LBT_MASK the same way as getFreqTable. This class has no setter for it.
        /// </summary>
        public new long getFreqTableMask()
        {

            long value = 0L;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_LBT_MASK, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getFreqTableMask() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toLong(response.getData(), 16);
            ATLog.i(TAG, LEVEL, "INFO. getFreqTableMask() - [0x{0:X13}]", value);
            return value;
        }

        /// <summary>
        /// Sends index and decodes the reply with BitConvert.toInteger using 16. Unlike the mask
        /// getters, the reply carries no echoed index to check.
        /// </summary>
        public new int getFreqValue(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            int value = 0;

            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_LBT_FREQUENCY, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getFreqValue({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData(), 16);
            ATLog.i(TAG, LEVEL, "INFO. getFreqValue({0}) - [{1}]", index, value);
            return value;
        }

        /// <summary>
        /// Throws NotSupported with no protocol traffic, as does setTidReadLength.
        /// </summary>
        public new int getTidReadLength()
        {

            throw new ATException(ResultCode.NotSupported);
        }

        public new void setTidReadLength(int value)
        {

            throw new ATException(ResultCode.NotSupported);
        }

        /// <summary>
        /// Current and default link profiles are separate parameters with the same integer
        /// encoding, and the setters take the profile index.
        /// </summary>
        public new int getCurrentLinkProfile()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_CURRENT_PROFILE, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getCurrentLinkProfile() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getCurrentLinkProfile() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes PARAM_CURRENT_PROFILE; setDefaultLinkProfile writes PARAM_DEFAULT_PROFILE in the
        /// same way.
        /// </summary>
        public new void setCurrentLinkProfile(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_CURRENT_PROFILE, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setCurrentLinkProfile({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setCurrentLinkProfile({0})", index);
        }

        /// <summary>
        /// Reads PARAM_DEFAULT_PROFILE as an integer.
        /// </summary>
        public new int getDefaultLinkProfile()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_DEFAULT_PROFILE, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getDefaultLinkProfile() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getDefaultLinkProfile() - [{0}]", value);
            return value;
        }

        public new void setDefaultLinkProfile(int index)
        {

            byte[] _params = BitConvert.toBytes(index);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_DEFAULT_PROFILE, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setDefaultLinkProfile({0}) - Failed to response [{1}]", index, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setDefaultLinkProfile({0})", index);
        }

        /// <summary>
        /// Reads PARAM_CW_DELAY as an integer, with no unit conversion.
        /// </summary>
        public new int getCwDelay()
        {

            int value = 0;
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, Constant.PARAM_CW_DELAY, null, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. getCwDelay() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }
            value = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getCwDelay() - [{0}]", value);
            return value;
        }

        /// <summary>
        /// Writes PARAM_CW_DELAY. The time argument is encoded like every other integer setting.
        /// </summary>
        public new void setCwDelay(int time)
        {

            byte[] _params = BitConvert.toBytes(time);
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, Constant.PARAM_CW_DELAY, _params, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setCwDelay({0}) - Failed to response [{1}]", time, response.getCode());
                throw new ATException(response.getCode());
            }
            ATLog.i(TAG, LEVEL, "INFO. setCwDelay({0})", time);
        }
        #endregion

        #region Event

        /// <summary>
        /// Decodes data as UTF-8 and dispatches on eventId, compared against character codes. 'T'
        /// and 'F' are tag reads for onReadTag, 'A' is an access result for onAccessResult, and 'p'
        /// is a power value for onPowerGainChanged. Other ids are only logged. Each listener call
        /// is skipped when mListener is null.
        /// </summary>
        public sealed override void PumpEvent(int eventId, byte[] data)
        {
            // epc also carries data. For tag reads it holds the EPC, and for ReadMemory access
            // results the memory fields are appended to it.
            string epc = "";
            string access = "";
            string value = System.Text.Encoding.UTF8.GetString(data);
            string[] values = null;

            int power = 0;

            // index walks through values, and each optional field that is consumed moves it
            // forward. The positions of later fields therefore depend on which earlier ones were
            // present.
            int index = 0;

            int rssi = 0;
            int snr = 0;
            int pp = 0;

            // At most one of these is filled, chosen by Version.IsSupportFrequency. The listener
            // receives that one, or null when no RSSI fields were parsed.
            TagExtParam tagInfo = null;
            TagExtParamEx tagInfoEx = null;

            ResultCode code = 0;
            ActionType action = ActionType.Stop;

            switch (eventId)
            {
                case 'F':
                case 'T':
                    // Example with RSSI on: "3000ABCD,FFC4,0010" splits into three fields. The EPC
                    // is "3000ABCD", rssi is Convert.ToInt16("FFC4", 16) = -60, and snr is 16. A
                    // fourth field would be read as pp.
                    values = value.Split(",".ToCharArray());
                    if (values.Length >= 1)
                    {
                        epc = values[index];

                        // For Prisma builds older than V_X_2_2_5, an EPC longer than four
                        // characters loses its last four, the length of the "1110" literal.
                        // "3000ABCD1234" becomes "3000ABCD".
                        if (Version.isPrisma())
                        {
                            // prisma의 경우 CRC value를 제거해야한다.
                            if (Version.isBefore(Version.V_X_2_2_5) && values[index].Length > "1110".Length)
                            {
                                epc = values[index].Substring(0, (values[index].Length - "1110".Length));
                            }
                        }

                        // Moving past the EPC here puts any RSSI field at position 1.
                        index++;
                    }

                    // rssi and snr are read only when there are more than two fields and the flag
                    // is set. With exactly two fields nothing is parsed and both stay 0.
                    if (values.Length > 2 && mIsReportRssi)
                    {
                        rssi = Convert.ToInt16(values[index++], 16);
                        snr = Convert.ToInt16(values[index++], 16);
                    }

                    // pp needs a fourth field and is parsed as a 32-bit hex value. Unlike rssi and
                    // snr, it is not sign-extended: "FFC4" gives 65476 here.
                    if (values.Length > 3 && mIsReportRssi)
                    {
                        pp = Convert.ToInt32(values[index++], 16);
                    }

                    // The type passed on follows the module's capability, not the fields received.
                    // With IsSupportFrequency a TagExtParamEx is built even when pp stayed 0.
                    if (Version.IsSupportFrequency)
                    {
                        tagInfoEx = new TagExtParamEx(rssi, snr, pp);
                    }
                    else
                    {
                        tagInfo = new TagExtParam(rssi, snr);
                    }

                    if (mListener != null)
                    {
                        mListener.onReadTag(epc, Version.IsSupportFrequency ? (Object)tagInfoEx : (Object)tagInfo);
                    }
                    break;
                // The access result text is code, action, access, then optional rssi, snr and pp,
                // then any data fields. code is hex, action comes from the first character of the
                // second field, and access is kept as plain text.
                case 'A':
                    values = value.Split(",".ToCharArray());
                    if (values.Length >= 1)
                    {
                        // The hex field is mapped to ResultCode through EnumExtension.valueOf; a
                        // field "1A" gives 26 before the lookup.
                        code = (ResultCode)EnumExtension.valueOf(typeof(ResultCode), Convert.ToInt32(values[index++], 16));
                    }

                    if (values.Length > 1)
                    {
                        // Only the first character of the field is used, so a field of several
                        // characters is identified by its first one alone.
                        action = (ActionType)EnumExtension.valueOf(typeof(ActionType), values[index++][0]);
                    }

                    if (values.Length > 2)
                    {
                        access = values[index++];
                    }

                    // In an access result the RSSI fields are read when mIsReportRssi is set and
                    // enough fields remain. If they are missing, no tag info is passed.
                    if (mIsReportRssi && values.Length >= index + (Version.IsSupportFrequency ? 3 : 2))
                    {
                        // With IsSupportFrequency, three fields must remain after code, action and
                        // access, so with index at 3 at least 6 fields are needed. Without it, 5
                        // are enough.
                        rssi = Convert.ToInt16(values[index++], 16);
                        snr = Convert.ToInt16(values[index++], 16);

                        if (Version.IsSupportFrequency)
                        {
                            pp = Convert.ToInt32(values[index++], 16);
                            tagInfoEx = new TagExtParamEx(rssi, snr, pp);
                        }
                        else
                        {
                            tagInfo = new TagExtParam(rssi, snr);
                        }
                    }

                    // Every field left after the header and the optional RSSI block is joined with
                    // no separator, so "1234" and "5678" give "12345678". For other actions the
                    // leftover fields are ignored and epc stays empty.
                    if (action == ActionType.ReadMemory)
                    {
                        while (index < values.Length)
                        {
                            epc += values[index++];
                        }
                    }

                    if (mListener != null)
                    {
                        mListener.onAccessResult(code, action, access, epc, Version.IsSupportFrequency ? (Object)tagInfoEx : (Object)tagInfo);
                    }
                    break;
                // The whole payload is parsed as a decimal integer. The second listener argument
                // is always null here.
                case 'p':
                    power = Convert.ToInt32(value);
                    if (mListener != null)
                    {
                        mListener.onPowerGainChanged(power, null);
                    }
                    break;
                default:
                    break;
            }
            // Logs every event, including ids the switch ignores, with the id as a character and
            // the raw bytes from Dump.dump. It runs after the listener calls, so an exception from
            // parsing or from a listener skips it.
            ATLog.i(TAG, LEVEL, "INFO. PumpEvent([{0}], [{1}])", System.Convert.ToChar(eventId), Dump.dump(data));
        }
        #endregion
    }
}
