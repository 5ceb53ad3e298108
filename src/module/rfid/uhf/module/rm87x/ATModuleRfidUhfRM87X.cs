using com.draderio.lib.atx88.protocol;
using com.draderio.lib.diagnostics;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.module.rfid.uhf.types;
using com.draderio.lib.protocol;
using com.draderio.lib.types;
using com.draderio.lib.util.converts;
using com.draderio.lib.util.diagnotics;
using Draderio.NetAPI.Core;
using System;
using System.Collections.Generic;

namespace com.draderio.lib.module.rfid.uhf.module.rm87x
{

    /// <summary>
    /// The RM87X module of the ATT739 reader, driven by ATRfidUhfRM87X. Its protocol is
    /// ATProtocolATT739: actions ('a' f, r, w, l, p, k, and s) go to the module API reader
    /// m_RM87XIRP1Reader, and their results come back as events. Of the settings it answers only
    /// 'r' c, 8, M, E, B and U, with "0000,value", so the reply data is read after its leading
    /// comma. It accepts every 'w', so a setting it cannot read back is kept here once its 'w' has
    /// succeeded. As in ATModuleRfidUhfATM, actions return a ResultCode and settings throw
    /// ATException.
    /// </summary>
    public sealed class ATModuleRfidUhfRM87X : ATModuleRfidUhf
    {
        /// <summary>
        /// The module API reader that ATProtocolATT739 sends through. ATT739Reader creates,
        /// connects and sets it when it initialises.
        /// </summary>
        public static BaseReader m_RM87XIRP1Reader = null;

        /// <summary>
        /// Words are written as four hex characters each, as in ATModuleRfidUhfATM.
        /// </summary>
        private static int NIBBLE_UNIT = 4;
        private static readonly int MIN_POWER_GAIN = 0;
        private static readonly int MAX_POWER_GAIN = 300;

        private bool mIsReportRssi;
        /// <summary>
        /// Settings kept here, by sub command. The select mask is one, so its index is not kept.
        /// </summary>
        private Dictionary<byte, int> mValues;
        private String mAccessPassword;
        private List<List<Object>> mEpcMasks;
        private int mInventoryTagType;

        public ATModuleRfidUhfRM87X(ModuleRfidUhfType type, IProtocol protocol, IModuleRfidUhfEventListener listener) : base(type, protocol, listener)
        {
            TAG = typeof(ATModuleRfidUhfRM87X).Name;
            mIsReportRssi = false;
            // Region 0 is Korea. The select mask offset is 16, as ATRfidUhfRM87X.getSelectMask6c
            // reports it.
            mValues = new Dictionary<byte, int>();
            mValues[Constant.PARAM_POWER_GAIN] = MAX_POWER_GAIN;
            mValues[Constant.PARAM_MASK_OFFSET] = 16;
            mAccessPassword = "";
            mEpcMasks = new List<List<Object>>();
            mInventoryTagType = 0;
        }

        #region Action Function

        public ResultCode inventory()
        {
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_INVENTORY, null, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. inventory() - Failed to send action [{0}]", response.getCode().toString());
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. inventory()");
            return 0;
        }

        /// <summary>
        /// Sent as "bank,offset,length,password": bank decimal, offset hex, length as two hex
        /// digits (one byte) and the password as hex text, for example "3,0,04,00000000".
        /// </summary>
        public ResultCode readMemory(int bank, int offset, int length, String password)
        {
            byte[] parameter = BitConvert.toBytes(string.Format("{0},{1:x},{2:x2},{3}", bank, offset, length, password));
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_READ_MEMORY, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. readMemory({0}, {1}, {2}) - Failed to send action [{3}]", bank, offset, length, response.getCode().toString());
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. readMemory({0}, {1}, {2})", bank, offset, length);
            return 0;
        }

        /// <summary>
        /// Sent as "bank,offset,words,password,data". The data is left-padded with '0' to whole
        /// words, so "ABCDE" becomes "000ABCDE" in 2 words.
        /// </summary>
        public ResultCode writeMemory(int bank, int offset, String value, String password)
        {
            if (string.IsNullOrEmpty(value))
            {
                ATLog.e(TAG, "ERROR. writeMemory({0}, {1}, [{2}]) - Failed to invalid parameter [{3}]", bank, offset, value, ResultCode.InvalidParameter.toString());
                return ResultCode.InvalidParameter;
            }
            int words = (int)Math.Ceiling((double)value.Length / (double)NIBBLE_UNIT);
            value = value.PadLeft(words * NIBBLE_UNIT, '0');
            byte[] parameter = BitConvert.toBytes(string.Format("{0},{1:x},{2:x2},{3},{4}", bank, offset, words, password, value));
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_WRITE_MEMORY, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. writeMemory({0}, {1}, [{2}]) - Failed to send action [{3}]", bank, offset, value, response.getCode().toString());
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. writeMemory({0}, {1}, [{2}])", bank, offset, value);
            return 0;
        }

        /// <summary>
        /// Sent as "lock,mask,password", both in two hex digits (bit 4 kill password, 3 access
        /// password, 2 EPC, 1 TID, 0 USER). The protocol locks the lock bits, or with no lock bit
        /// unlocks the mask bits.
        /// </summary>
        public ResultCode Lock(int action, int mask, String password)
        {
            byte[] parameter = BitConvert.toBytes(string.Format("{0:x2},{1:x2},{2}", action, mask, password));
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_LOCK, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. lock({0:x2}, {1:x2}) - Failed to send action [{2}]", action, mask, response.getCode().toString());
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. lock({0:x2}, {1:x2})", action, mask);
            return 0;
        }

        public ResultCode permaLock(int action, int mask, String password)
        {
            byte[] parameter = BitConvert.toBytes(string.Format("{0:x2},{1:x2},{2}", action, mask, password));
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_PERMA_LOCK, parameter, 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. permaLock({0:x2}, {1:x2}) - Failed to send action [{2}]", action, mask, response.getCode().toString());
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. permaLock({0:x2}, {1:x2})", action, mask);
            return 0;
        }

        /// <summary>
        /// The protocol hands the payload to the module as the kill password itself, so the hex
        /// password is sent as its bytes.
        /// </summary>
        public ResultCode kill(String password)
        {
            if (string.IsNullOrEmpty(password))
            {
                ATLog.e(TAG, "ERROR. kill() - Failed to invalid parameter [{0}]", ResultCode.InvalidParameter.toString());
                return ResultCode.InvalidParameter;
            }
            Response response = getProtocol().send(Constant.CMD_ACTION, Constant.ACT_KILL, Util.ConvertHexStringToByteArray(password), 1000);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. kill() - Failed to send action [{0}]", response.getCode().toString());
                return response.getCode();
            }
            ATLog.i(TAG, LEVEL, "INFO. kill()");
            return 0;
        }

        public ResultCode stopAction()
        {
            ResultCode code = 0;
            if ((code = getProtocol().post(Constant.CMD_ACTION, Constant.ACT_STOP_OPERATION, null)) != 0)
            {
                ATLog.e(TAG, "ERROR. stopAction() - Failed to send action [{0}]", code.toString());
                return code;
            }
            ATLog.i(TAG, LEVEL, "INFO. stopAction()");
            return 0;
        }

        #endregion

        #region Common Function

        /// <summary>
        /// The module's firmware version, which the protocol queries from the module API reader.
        /// </summary>
        public String getVersion()
        {
            String value = ((ATProtocolATT739)getProtocol()).getVersion();
            if (String.IsNullOrEmpty(value))
            {
                ATLog.e(TAG, "ERROR. getVersion() - Failed to response [{0}]", ResultCode.InvalidResponseData);
                throw new ATException(ResultCode.InvalidResponseData);
            }
            ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", value);
            return value;
        }

        public KeyValuePair<int, int> getPowerGainRange()
        {
            return new KeyValuePair<int, int>(MIN_POWER_GAIN, MAX_POWER_GAIN);
        }

        public int getPowerGain() { return getValue(Constant.PARAM_POWER_GAIN); }

        public void setPowerGain(int value) { setValue(Constant.PARAM_POWER_GAIN, BitConvert.toBytes(value), value); }

        public int getContinuousMode() { return readValue(Constant.PARAM_CONTINUOUS_MODE, null); }

        public void setContinuousMode(int value) { setValue(Constant.PARAM_CONTINUOUS_MODE, BitConvert.toBytes(value), value); }

        public GlobalBandType getRegion()
        {
            return (GlobalBandType)EnumExtension.valueOf(typeof(GlobalBandType), getValue(Constant.PARAM_REGION));
        }

        public void setRegion(int value) { setValue(Constant.PARAM_REGION, BitConvert.toBytes(value), value); }

        public int getReportRssi()
        {
            int value = readValue(Constant.PARAM_REPORT_RSSI, null);
            // As in ATModuleRfidUhfATM, this flag decides whether PumpEvent reads the RSSI.
            mIsReportRssi = value > 0;
            return value;
        }

        public void setReportRssi(int value)
        {
            setValue(Constant.PARAM_REPORT_RSSI, BitConvert.toBytes(value), value);
            mIsReportRssi = value > 0;
        }

        public int getOperationTime() { return getValue(Constant.PARAM_OPERATION_TIME); }

        public void setOperationTime(int value) { setValue(Constant.PARAM_OPERATION_TIME, BitConvert.toBytes(value), value); }

        public int getInventoryTime() { return getValue(Constant.PARAM_INVENTORY_TIME); }

        public void setInventoryTime(int value) { setValue(Constant.PARAM_INVENTORY_TIME, BitConvert.toBytes(value), value); }

        public int getIdleTime() { return getValue(Constant.PARAM_IDLE_TIME); }

        public void setIdleTime(int value) { setValue(Constant.PARAM_IDLE_TIME, BitConvert.toBytes(value), value); }

        public int getReportMode() { return getValue(Constant.PARAM_REPORT_MODE); }

        public void setReportMode(int value) { setValue(Constant.PARAM_REPORT_MODE, BitConvert.toBytes(value), value); }

        public int getStartQ() { return getValue(Constant.PARAM_START_Q); }

        public void setStartQ(int value) { setValue(Constant.PARAM_START_Q, BitConvert.toBytes(value), value); }

        public int getMinQ() { return getValue(Constant.PARAM_MIN_Q); }

        public void setMinQ(int value) { setValue(Constant.PARAM_MIN_Q, BitConvert.toBytes(value), value); }

        public int getMaxQ() { return getValue(Constant.PARAM_MAX_Q); }

        public void setMaxQ(int value) { setValue(Constant.PARAM_MAX_Q, BitConvert.toBytes(value), value); }

        public String getAccessPassword()
        {
            return mAccessPassword;
        }

        public void setAccessPassword(String value)
        {
            setValue(Constant.PARAM_ACCESS_PASSWORD, BitConvert.toBytes(value), 0);
            mAccessPassword = value;
        }

        /// <summary>
        /// The protocol keeps one flag for tag filtering: any value but 0 reads back as 1.
        /// </summary>
        public int getSelectFalg() { return readValue(Constant.PARAM_SELECTION_FLAG, null); }

        public void setSelectFlag(int value) { setValue(Constant.PARAM_SELECTION_FLAG, BitConvert.toBytes(value), value); }

        public int getSessionTarget() { return getValue(Constant.PARAM_INVENTORY_SESSION); }

        public void setSessionTarget(int value) { setValue(Constant.PARAM_INVENTORY_SESSION, BitConvert.toBytes(value), value); }

        public int getSessionFalg() { return getValue(Constant.PARAM_SESSION_FLAG); }

        public void setSessionFlag(int value) { setValue(Constant.PARAM_SESSION_FLAG, BitConvert.toBytes(value), value); }

        public void setSession(int target, int flag)
        {
            setSessionTarget(target);
            setSessionFlag(flag);
        }

        /// <summary>
        /// The protocol holds one select mask (used, bank and pattern) and sends it with the
        /// module's fixed target, action and offset, so the index is sent but not used.
        /// </summary>
        public int getMask6cUsed(int index) { return readValue(Constant.PARAM_MASK_USERD, BitConvert.toBytes(index)); }

        public void setMask6cUsed(int index, int value) { setValue(Constant.PARAM_MASK_USERD, BitConvert.toBytes(string.Format("{0},{1}", index, value)), value); }

        public int getMask6cBank(int index) { return readValue(Constant.PARAM_MASK_BANK, BitConvert.toBytes(index)); }

        public void setMask6cBank(int index, int value) { setValue(Constant.PARAM_MASK_BANK, BitConvert.toBytes(string.Format("{0},{1}", index, value)), value); }

        public int getMask6cTarget(int index) { return getValue(Constant.PARAM_MASK_TARGET); }

        public void setMask6cTarget(int index, int value) { setValue(Constant.PARAM_MASK_TARGET, BitConvert.toBytes(string.Format("{0},{1}", index, value)), value); }

        public int getMask6cAction(int index) { return getValue(Constant.PARAM_MASK_ACTION); }

        public void setMask6cAction(int index, int value) { setValue(Constant.PARAM_MASK_ACTION, BitConvert.toBytes(string.Format("{0},{1}", index, value)), value); }

        public int getMask6cOffset(int index) { return getValue(Constant.PARAM_MASK_OFFSET); }

        public void setMask6cOffset(int index, int value) { setValue(Constant.PARAM_MASK_OFFSET, BitConvert.toBytes(string.Format("{0},{1}", index, value)), value); }

        /// <summary>
        /// The reply is ",pattern,length"; the protocol reports the length as 8 per hex character.
        /// </summary>
        public KeyValuePair<string, int> getMask6cPattern(int index)
        {
            String[] values = read(Constant.PARAM_MASK, BitConvert.toBytes(index));
            try
            {
                return new KeyValuePair<string, int>(values[1].Trim(), Convert.ToInt32(values[2].Trim()));
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. getMask6cPattern({0}) - Failed to Invalid response data [{1}]", index, ResultCode.InvalidResponseData);
                throw new ATException(ResultCode.InvalidResponseData);
            }
        }

        public void setMask6cPattern(int index, String pattern, int length)
        {
            setValue(Constant.PARAM_MASK, BitConvert.toBytes(string.Format("{0},{1},{2}", index, pattern, length)), length);
        }

        public int getEpcMaskCount()
        {
            return mEpcMasks.Count;
        }

        public int getEpcMaskMatchMode() { return getValue(Constant.PARAM_EPC_MASK_MODE); }

        public void setEpcMaskMatchMode(int value) { setValue(Constant.PARAM_EPC_MASK_MODE, BitConvert.toBytes(value), value); }

        public void clearEpcMask()
        {
            setValue(Constant.PARAM_EPC_MASK, BitConvert.toBytes(0), 0);
            mEpcMasks.Clear();
        }

        public void addEpcMask(int offset, int length, String pattern)
        {
            setValue(Constant.PARAM_EPC_MASK_DATA, BitConvert.toBytes(string.Format("{0},{1},{2}", offset, length, pattern)), length);
            mEpcMasks.Add(new List<Object> { offset, length, pattern });
        }

        /// <summary>
        /// [0] offset, [1] length, [2] pattern, as added.
        /// </summary>
        public List<Object> getEpcMask(int index)
        {
            if (index < 0 || index >= mEpcMasks.Count)
            {
                ATLog.e(TAG, "ERROR. getEpcMask({0}) - Failed to invalid parameter [{1}]", index, ResultCode.InvalidParameter);
                throw new ATException(ResultCode.InvalidParameter);
            }
            return mEpcMasks[index];
        }

        public int getCurrentLinkProfile() { return getValue(Constant.PARAM_CURRENT_PROFILE); }

        public void setCurrentLinkProfile(int index) { setValue(Constant.PARAM_CURRENT_PROFILE, BitConvert.toBytes(index), index); }

        public int getDefaultLinkProfile() { return getValue(Constant.PARAM_DEFAULT_PROFILE); }

        /// <summary>
        /// The tag type set by setInventoryTagtype (0, 1, 2) in the module's code (0, 2, 4), which
        /// ATRfidUhfRM87X maps back. No protocol command carries it.
        /// </summary>
        public int getDefaultInvTagtype()
        {
            return mInventoryTagType * 2;
        }

        public void setInventoryTagtype(int index)
        {
            mInventoryTagType = index;
        }

        /// <summary>
        /// Sends a setting. ATProtocolATT739 takes the ones it emulates; the value is kept here
        /// for the others.
        /// </summary>
        private void setValue(byte sub, byte[] data, int value)
        {
            Response response = getProtocol().send(Constant.CMD_SET_PARAM, sub, data, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. setValue([{0}], {1}) - Failed to response [{2}]", Convert.ToChar(sub), value, response.getCode());
                throw new ATException(response.getCode());
            }
            mValues[sub] = value;
            ATLog.i(TAG, LEVEL, "INFO. setValue([{0}], {1})", Convert.ToChar(sub), value);
        }

        /// <summary>
        /// A kept setting; 0 until it is set.
        /// </summary>
        private int getValue(byte sub)
        {
            int value = 0;
            mValues.TryGetValue(sub, out value);
            ATLog.i(TAG, LEVEL, "INFO. getValue([{0}]) - [{1}]", Convert.ToChar(sub), value);
            return value;
        }

        /// <summary>
        /// Reads a setting the protocol answers. The reply data is ",value[,...]".
        /// </summary>
        private String[] read(byte sub, byte[] data)
        {
            Response response = getProtocol().send(Constant.CMD_GET_PARAM, sub, data, mTimeout);
            if (response.getCode() != 0)
            {
                ATLog.e(TAG, "ERROR. read([{0}]) - Failed to response [{1}]", Convert.ToChar(sub), response.getCode());
                throw new ATException(response.getCode());
            }
            return BitConvert.toString(response.getData()).Split(",".ToCharArray());
        }

        private int readValue(byte sub, byte[] data)
        {
            String[] values = read(sub, data);
            int value = 0;
            try
            {
                value = Convert.ToInt32(values[1].Trim());
            }
            catch (Exception ex)
            {
                ATLog.e(TAG, ex, "ERROR. readValue([{0}]) - Failed to Invalid response data [{1}]", Convert.ToChar(sub), ResultCode.InvalidResponseData);
                throw new ATException(ResultCode.InvalidResponseData);
            }
            ATLog.i(TAG, LEVEL, "INFO. readValue([{0}]) - [{1}]", Convert.ToChar(sub), value);
            return value;
        }
        #endregion

        #region Event

        /// <summary>
        /// Parses the events ATProtocolATT739 raises. A tag is "EPC,RSSI,0,0" with the RSSI in
        /// hex, read when RSSI reporting is on. An access result is "CODE,ACTION,MASK[,DATA,...]":
        /// the code in hex, the action letter (r, w, l, p, k), the select mask, and for a read the
        /// data words.
        /// </summary>
        public override void PumpEvent(int eventId, byte[] data)
        {
            string value = System.Text.Encoding.UTF8.GetString(data);
            string[] values = value.Split(",".ToCharArray());
            string epc = "";
            string access = "";
            int rssi = 0;
            ResultCode code = 0;
            ActionType action = ActionType.Stop;

            switch (eventId)
            {
                case 'T':
                    epc = values[0];
                    if (values.Length > 1 && mIsReportRssi)
                    {
                        rssi = Convert.ToInt16(values[1], 16);
                    }
                    if (mListener != null)
                    {
                        mListener.onReadTag(epc, new TagExtParam(rssi, 0));
                    }
                    break;
                case 'A':
                    code = (ResultCode)EnumExtension.valueOf(typeof(ResultCode), Convert.ToInt32(values[0], 16));
                    if (values.Length > 1 && values[1].Length > 0)
                    {
                        action = (ActionType)EnumExtension.valueOf(typeof(ActionType), values[1][0]);
                    }
                    if (values.Length > 2)
                    {
                        access = values[2];
                    }
                    // The data of a read follows the mask; the fields after it are not data.
                    if (action == ActionType.ReadMemory && values.Length > 3)
                    {
                        epc = values[3];
                    }
                    if (mListener != null)
                    {
                        mListener.onAccessResult(code, action, access, epc, null);
                    }
                    break;
                default:
                    break;
            }
            ATLog.i(TAG, LEVEL, "INFO. PumpEvent([{0}], [{1}])", System.Convert.ToChar(eventId), Dump.dump(data));
        }
        #endregion
    }
}
