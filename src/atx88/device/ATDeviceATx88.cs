/*
 * Drives a reader device over an ATransport by turning each getter and setter into a request or
 * command frame on the shared ATProtocolATx88 instance and decoding the reply. The constructor
 * registers this object as the transport's buffer-control listener and as the protocol's event
 * listener, so unsolicited frames come back through onEvent. Synchronous getters and setters call
 * send with the per-instance timeout and either return the decoded payload or throw ATException
 * carrying the response code. Fire-and-forget actions use post and return a ResultCode instead.
 * Incoming frames are split by command type into action results and device events, which are
 * decoded and forwarded to the one IDeviceEventListener supplied at construction.
 */
using System;
using System.Text;

using com.draderio.lib.atx88.protocol;
using com.draderio.lib.atx88.types;
using com.draderio.lib.diagnostics;
using com.draderio.lib.protocol;
using com.draderio.lib.reader.device;
using com.draderio.lib.reader.parameters;
using com.draderio.lib.reader.types;
using com.draderio.lib.transport;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util;
using com.draderio.lib.util.converts;
using com.draderio.lib.util.diagnotics;

using Version = com.draderio.lib.util.Version;

namespace com.draderio.lib.atx88.device
{
	/// <summary>
	/// Adds device-specific commands to ATDevice and handles frames pushed by the protocol layer;
	/// all wire traffic goes through the protocol object created in the constructor.
	/// </summary>
	public class ATDeviceATx88 : ATDevice, ATransport.IBufferControlEventListener, IProtocolEventListener
    {
		/// <summary>
		/// Callback surface for the owner of this device; procAction and procEvent invoke it, and
		/// every call site checks that the listener is not null first.
		/// </summary>
		public interface IDeviceEventListener
		{
			void onStateChanged(ConnectState state, Object parameters);

			/// <summary>
			/// Raised from procAction with the result code taken from the frame payload and the
			/// action mapped from the frame's sub byte; parameters is passed as null there.
			/// </summary>
			void onActionChanged(ResultCode code, ActionType action, Object parameters);

			/// <summary>
			/// Raised from procEvent when an operation-mode event arrives, after its decimal text
			/// payload is parsed and mapped to OperationMode.
			/// </summary>
			void onOperationModeChanged(OperationMode mode, Object parameters);

			void onBatteryState(int batteryState, Object parameters);

			/// <summary>
			/// Receives every event sub type that procEvent does not decode itself, with the raw
			/// payload bytes untouched.
			/// </summary>
			void onEvent(int sub, byte[] data);

            /// <summary>
            /// Receives the key code byte and state byte picked out of a key event payload, only
            /// after both pass the checks in procEvent.
            /// </summary>
            void onKeyEvent(byte keyCode, byte keyState);
		}

		/// <summary>
		/// Starting value of mTimeout, copied in the constructor; setTimeout can replace it later.
		/// </summary>
		private static readonly int DEFAULT_TIMEOUT = 3000;
		/// <summary>
		/// Number of attempts getVersion makes before giving up; no other method here retries.
		/// </summary>
		private static readonly int RETRY_COUNT = 3;
		/// <summary>
		/// Pause passed to SysUtil.sleep after each failed getVersion attempt, including the last
		/// one.
		/// </summary>
		private static readonly int RETRY_INTERVAL = 500;

		/// <summary>
		/// Lower bound handed to the transport's buffer-control registration together with this
		/// object.
		/// </summary>
		private static readonly int MIN_BUFFER = 1024;
		/// <summary>
		/// Upper bound handed to the transport's buffer-control registration together with this
		/// object.
		/// </summary>
		private static readonly int MAX_BUFFER = 4096;

		/// <summary>
		/// May be null; each callback site checks it before calling, so a device without a listener
		/// still works and simply drops events.
		/// </summary>
		private IDeviceEventListener mListener = null;

		/// <summary>
		/// Timeout passed to every synchronous send call; changing it affects only calls made
		/// afterwards.
		/// </summary>
		private int mTimeout = 0;

		/// <summary>
		/// The order matters: the listener is stored before the protocol is created, so any event
		/// the protocol delivers through this object already finds it.
		/// </summary>
		public ATDeviceATx88(ATransport transport, IDeviceEventListener listener)
			: base (transport)
		{
			// TAG prefixes every log line written by this class.
			TAG = typeof(ATDeviceATx88).Name;

			mListener = listener;
			// Registers this object for onOverflow and onUnderflow notifications from the
			// transport.
			transport.setBufferControlListener(MIN_BUFFER, MAX_BUFFER, this);

			// Replaces the base class protocol field; getProtocol depends on it staying an
			// ATProtocolATx88, because it casts it back.
			mProtocol = new ATProtocolATx88(transport, this);

			mTimeout = DEFAULT_TIMEOUT;
		}

		#region METHOD - 

		/// <summary>
		/// Casts the inherited protocol field; this only succeeds while the field still holds the
		/// instance created in the constructor.
		/// </summary>
		public ATProtocolATx88 getProtocol()
		{
			return (ATProtocolATx88)mProtocol;
		}

		public int getTimeout()
		{
			return mTimeout;
		}

		/// <summary>
		/// No range check is done; the value goes straight into later send calls.
		/// </summary>
		public void setTimeout(int timeout)
		{
			mTimeout = timeout;
		}
		
		/// <summary>
		/// Posts an action frame and does not wait for a reply. Action responses that arrive later
		/// as COMMAND frames are reported through procAction and onActionChanged.
		/// </summary>
		public ResultCode loadStoredTag()
		{
			ResultCode code = ResultCode.NoError;

			// Assignment inside the condition keeps the post result so it can be logged and
			// returned unchanged on failure.
			if ((code = getProtocol().post((byte)'a', (byte)'L', null)) != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. loadStoredTag() - Failed to send action [{0}]", code);
				return code;
			}

            ATLog.i(TAG, LEVEL, "INFO. loadStoredTag()");
			return ResultCode.NoError;
		}

        /// <summary>
        /// Returns InvalidParameter without sending anything when the list is null or empty;
        /// otherwise posts the action frame and returns its result.
        /// </summary>
        public ResultCode saveStoredTag(StoredDataList datas)
        {
            ResultCode code = ResultCode.NoError;

            if (datas == null || datas.Count == 0)
            {
                // For a null list the count logged is 0, so the log never dereferences null.
                ATLog.e(TAG, "ERROR. saveStoredTag({0}) - Failed to invalid parameter [{1}]", datas == null ? 0 : datas.Count, ResultCode.InvalidParameter);
                return ResultCode.InvalidParameter;
            }

            if ((code = getProtocol().post((byte)'a', (byte)'T', null)) != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. saveStoredTag({0}) - Failed to send action [{1}]", datas.Count, code);
                return code;
            }

            ATLog.i(TAG, LEVEL, "INFO. saveStoredTag({0})", datas.Count);
            return ResultCode.NoError;
        }

        /// <summary>
        /// Posts a single action frame; as with the other post-based methods, a NoError return
        /// means the frame was handed off, not that the device finished the action.
        /// </summary>
        public ResultCode removeAllStoredTag()
        {
            ResultCode code = ResultCode.NoError;

            if ((code = getProtocol().post((byte)'a', (byte)'D', null)) != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. removeAllStoredTag() - Failed to send action [{0}]", code);
                return code;
            }

            ATLog.i(TAG, LEVEL, "INFO. removeAllStoredTag()");
            return ResultCode.NoError;
        }

		/// <summary>
		/// Same post-and-return pattern with sub byte 'b'; any failure code from post is logged and
		/// returned unchanged.
		/// </summary>
		public ResultCode releaseHost()
		{
			ResultCode code = ResultCode.NoError;

			if ((code = getProtocol().post((byte)'a', (byte)'b', null)) != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. releaseHost() - Failed to send action [{0}]", code);
				return code;
			}

            ATLog.i(TAG, LEVEL, "INFO. releaseHost()");
			return ResultCode.NoError;
		}

		/// <summary>
		/// Same post-and-return pattern with sub byte 'h'.
		/// </summary>
		public ResultCode reset()
		{
			ResultCode code = ResultCode.NoError;

			if ((code = getProtocol().post((byte)'a', (byte)'h', null)) != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. reset() - Failed to send action [{0}]", code);
				return code;
			}

            ATLog.i(TAG, LEVEL, "INFO. reset()");
			return ResultCode.NoError;
		}

		/// <summary>
		/// Same post-and-return pattern with sub byte 'a', under the same 'a' command byte as the
		/// other actions.
		/// </summary>
		public ResultCode resetParams()
		{
			ResultCode code = ResultCode.NoError;

			if ((code = getProtocol().post((byte)'a', (byte)'a', null)) != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. resetParams() - Failed to send action [{0}]", code);
				return code;
			}

            ATLog.i(TAG, LEVEL, "INFO. resetParams()");
			return ResultCode.NoError;
		}

		/// <summary>
		/// Reader mode is not available on this device, so the base contract is met by always
		/// throwing NotSupported.
		/// </summary>
		public override void setReaderMode(int mode)
		{
			throw new ATException(ResultCode.NotSupported);
		}

		/// <summary>
		/// Always throws NotSupported, matching setReaderMode.
		/// </summary>
		public override int getReaderMode()
		{
			throw new ATException(ResultCode.NotSupported);
		}

		/// <summary>
		/// Unlike the other getters, this one retries and returns an empty string instead of
		/// throwing. With RETRY_COUNT 3 and a device that never answers, it makes 3 sends, each
		/// waiting up to mTimeout, plus 3 sleeps of RETRY_INTERVAL before returning "".
		/// </summary>
		public override String getVersion()
		{
			String result = "";
			Response response = null;

			for (int i = 0; i < RETRY_COUNT; i++)
			{
				response = getProtocol().send(CommandType.REQUEST, ParamType.VERSION, null, mTimeout);
				// The first NoError reply ends the loop, and its payload is decoded as text.
				if (response.getCode() == ResultCode.NoError)
				{
					result = BitConvert.toString(response.getData());
                    ATLog.i(TAG, LEVEL, "INFO. getVersion() - [{0}]", result);
					return result;
				}

				SysUtil.sleep(RETRY_INTERVAL);
			}

			// Logs the code from the last attempt only; earlier failure codes are not kept.
			ATLog.e(TAG, "ERROR. getVersion() - Failed to response error [{0}]", response.getCode());
			return "";
		}

		/// <summary>
		/// Template for the integer getters below: a REQUEST frame with no payload, a reply decoded
		/// by BitConvert.toInteger, and an ATException carrying the device's code on any
		/// non-NoError reply.
		/// </summary>
		public int getBuzzer()
		{
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.BUZZER, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getBuzzer() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getBuzzer() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Template for the integer setters below: the value is encoded by BitConvert.toBytes and
		/// sent as a COMMAND frame, and the reply payload is ignored once its code is NoError.
		/// </summary>
		public void setBuzzer(int value)
		{
			byte[] dataSet = BitConvert.toBytes(value);
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.BUZZER, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setBuzzer({0}) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

            ATLog.i(TAG, LEVEL, "INFO. setBuzzer({0})", value);
		}

		/// <summary>
		/// Uses an EXTENSION frame whose parameter byte is the literal 'g' instead of a ParamType
		/// constant, with a fixed text key as payload; the reply is returned as text.
		/// </summary>
		public String getBleVersion()
		{
			String result = "";

			byte[] dataSet = BitConvert.toBytes("etIlogicF");
			Response response = getProtocol().send(CommandType.EXTENSION, (byte)'g', dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getBleVersion() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toString(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getBleVersion() - [{0}]", result);
			return result;
		}

        /// <summary>
        /// Integer getter following the getBuzzer pattern, using the DISPLAY_OFF_TIME parameter.
        /// </summary>
        public int getDisplayOffTime()
        {
            int result = 0;
            Response response = getProtocol().send(CommandType.REQUEST, ParamType.DISPLAY_OFF_TIME, null, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. getDisplayOffTime() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }

            result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getDisplayOffTime() - [{0}]", result);
            return result;
        }

        /// <summary>
        /// Integer setter following the setBuzzer pattern.
        /// </summary>
        public void setDisplayOffTime(int value)
        {
            byte[] dataSet = BitConvert.toBytes(value);
            Response response = getProtocol().send(CommandType.COMMAND, ParamType.DISPLAY_OFF_TIME, dataSet, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. setDisplayOffTime({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }

            ATLog.i(TAG, LEVEL, "INFO. setDisplayOffTime({0})", value);
        }

        /// <summary>
        /// Integer getter following the getBuzzer pattern, using the AUTO_OFF_TIME parameter.
        /// </summary>
        public int getAutoOffTime()
        {
            int result = 0;
            Response response = getProtocol().send(CommandType.REQUEST, ParamType.AUTO_OFF_TIME, null, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. getAutoOffTime() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }

            result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getAutoOffTime() - [{0}]", result);
            return result;
        }

        /// <summary>
        /// Integer setter following the setBuzzer pattern.
        /// </summary>
        public void setAutoOffTime(int value)
        {
            byte[] dataSet = BitConvert.toBytes(value);
            Response response = getProtocol().send(CommandType.COMMAND, ParamType.AUTO_OFF_TIME, dataSet, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. setAutoOffTime({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }

            ATLog.i(TAG, LEVEL, "INFO. setAutoOffTime({0})", value);
        }
		
		/// <summary>
		/// Reads a keyed extension setting. The reply text must look like key,value: for example
		/// "notmode,5" splits into ["notmode","5"] and returns 5.
		/// </summary>
		public int getNotifyTerm()
		{
			byte[] dataSet = BitConvert.toBytes("notmode");
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.EXTENSION, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getNotifyTerm() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			try
			{
				// Splits on commas, so any field after the second one is ignored.
				String[] strs = BitConvert.toString(response.getData()).Split(",".ToCharArray());
				if (!strs[0].Equals("notmode"))
				{
					ATLog.e(TAG, "ERROR. getNotifyTerm() - Failed to invalid response extend parameter [{0}]", response.getCode());
					throw new ATException(ResultCode.InvalidResponseExParam);
				}

				// A reply with no comma makes strs[1] out of range, and non-numeric text makes
				// Convert.ToInt32 fail; the catch below turns both into InvalidResponseData.
				result = Convert.ToInt32(strs[1]);
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. getNotifyTerm() - Failed to invalid response data [{0}]", response.getCode());
				throw new ATException(ResultCode.InvalidResponseData);
			}

            ATLog.i(TAG, LEVEL, "INFO. getNotifyTerm() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Sends "key,value", for example "notmode,5" for value 5, and then requires the reply
		/// payload to be exactly the bare key.
		/// </summary>
		public void setNotifyTerm(int value)
		{
			byte[] dataSet = BitConvert.toBytes(String.Format("{0},{1}", "notmode", value));
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.EXTENSION, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setNotifyTerm({0}) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

			try
			{
				// The echo comparison is exact and case-sensitive, so trailing characters in the
				// reply count as a mismatch.
				if (!BitConvert.toString(response.getData()).Equals("notmode"))
				{
					ATLog.e(TAG, "ERROR. setNotifyTerm({0}) - Failed to invalid response extend parameter [{1}]", value, response.getCode());
					throw new ATException(ResultCode.InvalidResponseExParam);
				}
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. setNotifyTerm({0}) - Failed to invalid response [{1}]", value, response.getCode());
				throw new ATException(ResultCode.InvalidResponseData);
			}

            ATLog.i(TAG, LEVEL, "INFO. setNotifyTerm({0})", value);
		}

		/// <summary>
		/// Same key,value read as getNotifyTerm, keyed by "buttonnot"; "buttonnot,1" returns 1.
		/// </summary>
		public int getButtonNotify()
		{
			byte[] dataSet = BitConvert.toBytes("buttonnot");
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.EXTENSION, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getButtonNotify() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			try
			{
				String[] strs = BitConvert.toString(response.getData()).Split(",".ToCharArray());
				if (!strs[0].Equals("buttonnot"))
				{
					ATLog.e(TAG, "ERROR. getButtonNotify() - Failed to invalid response extend parameter [{0}]", response.getCode());
					throw new ATException(ResultCode.InvalidResponseExParam);
				}

				result = Convert.ToInt32(strs[1]);
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. getButtonNotify() - Failed to invalid response data [{0}]", response.getCode());
				throw new ATException(ResultCode.InvalidResponseData);
			}

            ATLog.i(TAG, LEVEL, "INFO. getButtonNotify() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Same write-and-echo exchange as setNotifyTerm, keyed by "buttonnot".
		/// </summary>
		public void setButtonNotify(int value)
		{
			byte[] dataSet = BitConvert.toBytes(String.Format("{0},{1}", "buttonnot", value));
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.EXTENSION, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setButtonNotify({0}) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

			try
			{
				if (!BitConvert.toString(response.getData()).Equals("buttonnot"))
				{
					ATLog.e(TAG, "ERROR. setButtonNotify({0}) - Failed to invalid response extend parameter [{1}]", value, response.getCode());
					throw new ATException(ResultCode.InvalidResponseExParam);
				}
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. setButtonNotify({0}) - Failed to invalid response [{1}]", value, response.getCode());
				throw new ATException(ResultCode.InvalidResponseData);
			}

            ATLog.i(TAG, LEVEL, "INFO. setButtonNotify({0})", value);
		}

		/// <summary>
		/// Same key,value read as getNotifyTerm, keyed by "alertnot".
		/// </summary>
		public int getAlertNotify()
		{
			byte[] dataSet = BitConvert.toBytes("alertnot");
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.EXTENSION, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getAlertNotify() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			try
			{
				String[] strs = BitConvert.toString(response.getData()).Split(",".ToCharArray());
				if (!strs[0].Equals("alertnot"))
				{
					ATLog.e(TAG, "ERROR. getAlertNotify() - Failed to invalid response extend parameter [{0}]", response.getCode());
					throw new ATException(ResultCode.InvalidResponseExParam);
				}

				result = Convert.ToInt32(strs[1]);
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. getAlertNotify() - Failed to invalid response data [{0}]", response.getCode());
				throw new ATException(ResultCode.InvalidResponseData);
			}

            ATLog.i(TAG, LEVEL, "INFO. getAlertNotify() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Same write-and-echo exchange as setNotifyTerm, keyed by "alertnot".
		/// </summary>
		public void setAlertNotify(int value)
		{
			byte[] dataSet = BitConvert.toBytes(String.Format("{0},{1}", "alertnot", value));
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.EXTENSION, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setAlertNotify({0}) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

			try
			{
				if (!BitConvert.toString(response.getData()).Equals("alertnot"))
				{
					ATLog.e(TAG, "ERROR. setAlertNotify({0}) - Failed to invalid response extend parameter [{1}]", value, response.getCode());
					throw new ATException(ResultCode.InvalidResponseExParam);
				}
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. setAlertNotify({0}) - Failed to invalid response [{1}]", value, response.getCode());
				throw new ATException(ResultCode.InvalidResponseData);
			}

            ATLog.i(TAG, LEVEL, "INFO. setAlertNotify({0})", value);
		}

		/// <summary>
		/// Integer getter following the getBuzzer pattern, using the KEY_ACTION parameter.
		/// </summary>
		public int getKeyAction()
		{
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.KEY_ACTION, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getKeyAction() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getKeyAction() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Integer setter following the setBuzzer pattern.
		/// </summary>
		public void setKeyAction(int value)
		{
			byte[] dataSet = BitConvert.toBytes(value);
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.KEY_ACTION, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setKeyAction({0}) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

            ATLog.i(TAG, LEVEL, "INFO. setKeyAction({0})", value);
		}

		/// <summary>
		/// The raw reply is scaled by a factor chosen from the static Version class rather than
		/// from anything this instance holds.
		/// </summary>
		public int getBatteryRemains()
		{
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.BATTERY_REMAINS, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getBatteryRemains() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

            // Exact equality: only that one full version gets a factor of 10. A raw value of 4
            // becomes 40 there and 100 on every other version.
            if (Version.getFullVersion() == Version.UT_V_4_1_1_9)
            {
                result = BitConvert.toInteger(response.getData()) * 10;
            }
            else
            {
                result = BitConvert.toInteger(response.getData()) * 25;
            }
            ATLog.i(TAG, LEVEL, "INFO. getBatteryRemains() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Returned as decoded, with no scaling, unlike getBatteryRemains.
		/// </summary>
		public int getBatteryPercentage()
		{
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.BATTERY_PERCENT, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getBatteryPercentage() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getBatteryPercentage() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Returns the device's time text as received, with no parsing.
		/// </summary>
		public String getTime()
		{
			String result = null;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.TIME, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getTime() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toString(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getTime() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// The string is encoded and sent as given; no format check is made here.
		/// </summary>
		public void setTime(String value)
		{
			byte[] dataSet = BitConvert.toBytes(value);
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.TIME, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setTime([{0}]) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

            ATLog.i(TAG, LEVEL, "INFO. setTime([{0}])", value);
		}

		/// <summary>
		/// Text getter: the reply payload is decoded by BitConvert.toString, and a failure code
		/// throws.
		/// </summary>
		public String getSerialNo()
		{
			String result = "";
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.SERIAL_NUMBER, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getSerialNo() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toString(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getSerialNo() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Text setter: the string is sent as given and the reply payload is ignored.
		/// </summary>
		public void setSerialNo(String value)
		{
			byte[] dataSet = BitConvert.toBytes(value);
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.SERIAL_NUMBER, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setSerialNo([{0}]) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

            ATLog.i(TAG, LEVEL, "INFO. setSerialNo([{0}])", value);
		}

        /// <summary>
        /// Integer getter following the getBuzzer pattern, using the STORED_MODE parameter.
        /// </summary>
        public int getStoredMode()
        {
            int result = 0;
            Response response = getProtocol().send(CommandType.REQUEST, ParamType.STORED_MODE, null, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. getStoredMode() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }

            result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getStoredMode() - [{0}]", result);
            return result;
        }

        /// <summary>
        /// Integer setter following the setBuzzer pattern.
        /// </summary>
        public void setStoredMode(int value)
        {
            byte[] dataSet = BitConvert.toBytes(value);
            Response response = getProtocol().send(CommandType.COMMAND, ParamType.STORED_MODE, dataSet, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. setStoredMode({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }

            ATLog.i(TAG, LEVEL, "INFO. setStoredMode({0})", value);
        }

        /// <summary>
        /// Integer getter following the getBuzzer pattern, using the AUTO_SAVE parameter.
        /// </summary>
        public int getAutoSaveMode()
        {
            int result = 0;
            Response response = getProtocol().send(CommandType.REQUEST, ParamType.AUTO_SAVE, null, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. getAutoSaveMode() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }

            result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getAutoSaveMode() - [{0}]", result);
            return result;
        }

        /// <summary>
        /// Integer setter following the setBuzzer pattern.
        /// </summary>
        public void setAutoSaveMode(int value)
        {
            byte[] dataSet = BitConvert.toBytes(value);
            Response response = getProtocol().send(CommandType.COMMAND, ParamType.AUTO_SAVE, dataSet, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. setAutoSaveMode({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }

            ATLog.i(TAG, LEVEL, "INFO. setAutoSaveMode({0})", value);
        }

        /// <summary>
        /// Read-only here; no matching setter exists in this class.
        /// </summary>
        public int getStoredDataCount()
        {
            int result = 0;
            Response response = getProtocol().send(CommandType.REQUEST, ParamType.STORED_COUNT, null, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. getStoredDataCount() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }

            result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getStoredDataCount() - [{0}]", result);
            return result;
        }

		/// <summary>
		/// Text getter; the register contents are returned as text, with no parsing.
		/// </summary>
		public String getRegister()
		{
			String result = "";
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.REGISTER, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getRegister() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toString(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getRegister() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Text setter; the caller supplies the whole register text.
		/// </summary>
		public void setRegister(String value)
		{
			byte[] dataSet = BitConvert.toBytes(value);
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.REGISTER, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setRegister([{0}]) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

            ATLog.i(TAG, LEVEL, "INFO. setRegister([{0}])", value);
		}

		/// <summary>
		/// Integer getter following the getBuzzer pattern; the method name is kept exactly as
		/// spelled.
		/// </summary>
		public int getBarocdePowerState()
		{
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.BARCODE_POWER, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getBarocdePowerState() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getBarocdePowerState() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Integer setter following the setBuzzer pattern.
		/// </summary>
		public void setBarocdePowerState(int value)
		{
			byte[] dataSet = BitConvert.toBytes(value);
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.BARCODE_POWER, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setBarocdePowerState({0}) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

            ATLog.i(TAG, LEVEL, "INFO. setBarocdePowerState({0})", value);
		}

        /// <summary>
        /// Integer getter following the getBuzzer pattern, using the BARCODE_STATE parameter.
        /// </summary>
        public int getBarcodeState()
		{
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.BARCODE_STATE, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getBarcodeState() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getBarcodeState() - [{0}]", result);
			return result;
		}

        /// <summary>
        /// Integer setter following the setBuzzer pattern.
        /// </summary>
        public void setBarcodeState(int value)
        {
            byte[] dataSet = BitConvert.toBytes(value);
            Response response = getProtocol().send(CommandType.COMMAND, ParamType.BARCODE_STATE, dataSet, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. setBarcodeState({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }

            ATLog.i(TAG, LEVEL, "INFO. setBarcodeState({0})", value);
        }

		/// <summary>
		/// Returns the raw integer; the event path instead converts mode changes into OperationMode
		/// values before passing them on.
		/// </summary>
		public int getOperationMode()
		{
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.OPERATION_MODE, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getOperationMode() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getOperationMode() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Integer setter following the setBuzzer pattern.
		/// </summary>
		public void setOperationMode(int value)
		{
			byte[] dataSet = BitConvert.toBytes(value);
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.OPERATION_MODE, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setOperationMode({0}) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

            ATLog.i(TAG, LEVEL, "INFO. setOperationMode({0})", value);
		}

        /// <summary>
        /// Integer getter following the getBuzzer pattern, using the REMOTE_MODE parameter.
        /// </summary>
        public int getRemoteMode()
        {
            int result = 0;
            Response response = getProtocol().send(CommandType.REQUEST, ParamType.REMOTE_MODE, null, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. getRemoteMode() - Failed to response [{0}]", response.getCode());
                throw new ATException(response.getCode());
            }

            result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getRemoteMode() - [{0}]", result);
            return result;
        }

        /// <summary>
        /// Integer setter following the setBuzzer pattern.
        /// </summary>
        public void setRemoteMode(int value)
        {
            byte[] dataSet = BitConvert.toBytes(value);
            Response response = getProtocol().send(CommandType.COMMAND, ParamType.REMOTE_MODE, dataSet, mTimeout);
            if (response.getCode() != ResultCode.NoError)
            {
                ATLog.e(TAG, "ERROR. setRemoteMode({0}) - Failed to response [{1}]", value, response.getCode());
                throw new ATException(response.getCode());
            }

            ATLog.i(TAG, LEVEL, "INFO. setRemoteMode({0})", value);
        }
		
		/// <summary>
		/// Integer getter following the getBuzzer pattern, using the COMM_TYPE parameter.
		/// </summary>
		public int getCommType()
		{
			int result = 0;
			Response response = getProtocol().send(CommandType.REQUEST, ParamType.COMM_TYPE, null, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getCommType() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toInteger(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. getCommType() - [{0}]", result);
			return result;
		}

		/// <summary>
		/// Integer setter following the setBuzzer pattern.
		/// </summary>
		public void setCommType(int value)
		{
			byte[] dataSet = BitConvert.toBytes(value);
			Response response = getProtocol().send(CommandType.COMMAND, ParamType.COMM_TYPE, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. setCommType({0}) - Failed to response [{1}]", value, response.getCode());
				throw new ATException(response.getCode());
			}

            ATLog.i(TAG, LEVEL, "INFO. setCommType({0})", value);
		}

		/// <summary>
		/// Sends a FACTORY extension frame with a fixed text key. The reply text is only logged,
		/// not returned or stored, so callers learn only success or an ATException.
		/// </summary>
		public void initModuleInfo()
		{
			byte[] dataSet = null;
			Response response = null;

			dataSet = BitConvert.toBytes("actoryGetCrc");
			response = getProtocol().send(CommandType.EXTENSION, ParamType.FACTORY, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. initModuleInfo() - Failed to response [{0}]", response.getCode());
				throw new ATException(response.getCode());
			}

			String result = BitConvert.toString(response.getData());
            ATLog.i(TAG, LEVEL, "INFO. initModuleInfo() - [{0}]", result);
		}

		/// <summary>
		/// Builds a query text of the form "config &lt;extra&gt;=?" from the option type, sends it
		/// as a CONFIG extension frame, and decodes the reply with BitConvert.toInteger using 16 as
		/// its second argument.
		/// </summary>
		public int getModuleInfo(DeviceOptionType type)
		{
			int result = 0;
			byte[] dataSet = BitConvert.toBytes(String.Format("config {0}=?", type.getExtraInfo()));
			Response response = getProtocol().send(CommandType.EXTENSION, ParamType.CONFIG, dataSet, mTimeout);
			if (response.getCode() != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. getModuleInfo({0}) - Failed to response [{1}]", type, response.getCode());
				throw new ATException(response.getCode());
			}

			result = BitConvert.toInteger(response.getData(), 16);
            ATLog.i(TAG, LEVEL, "INFO. getModuleInfo({0}) - [{1}]", type, result);
			return result;
		}

		#endregion

		#region METHOD - IBufferControlEventListener Members

        /// <summary>
        /// Only logs; nothing else in this class reacts to the transport buffer events.
        /// </summary>
        public void onOverflow()
        {
            ATLog.i(TAG, LEVEL, "EVENT. onOverflow()");
        }

        /// <summary>
        /// Only logs, like onOverflow.
        /// </summary>
        public void onUnderflow()
        {
            ATLog.i(TAG, LEVEL, "EVENT. onUnderflow()");
        }

		#endregion
		

		#region METHOD - IProtocolEventListener Members

		/// <summary>
		/// Entry point for frames pushed by the protocol layer. COMMAND frames go to procAction and
		/// EVENT frames go to procEvent; any other cmd value is only logged.
		/// </summary>
		public void onEvent(int cmd, int sub, byte[] data)
		{
			// 커맨드 타입별 분류 (응답 : A, 이벤트 : e)
			switch (cmd)
			{
				//---------------------------------
				// Command
				//---------------------------------
				case ActProtocolType.COMMAND              :       // Command
					procAction(sub, data);
					break;

				//---------------------------------
				// Event
				//---------------------------------
                case ActProtocolType.EVENT :                      // Event
					procEvent(sub, data);
					break;
			}

            // Runs after dispatch, so it is skipped if procEvent throws. cmd and sub are logged as
            // characters.
            ATLog.i(TAG, LEVEL, "EVENT. onEvent([{0}], [{1}], [{2}])", Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data));
		}

		/// <summary>
		/// Turns an action reply into a listener call. Any exception, whether from an unknown sub
		/// value, a malformed payload or the listener itself, is caught and logged, and the info
		/// log is skipped.
		/// </summary>
		private void procAction(int sub, byte[] data)
		{
			try
			{
				// The result code is taken from the payload, not from the frame header.
				ResultCode code = Response.getResultCode(data);
				// Maps the sub byte to ActionType; an unmapped value ends in the catch below.
				ActionType action = (ActionType)EnumExtension.valueOf(typeof(ActionType), sub);

				//--------------------------------------
				// Callback
				//--------------------------------------
				if (mListener != null)
				{
					mListener.onActionChanged(code, action, null);
				}
			}
			catch (Exception)
			{
				ATLog.e(TAG, "ERROR. procAction([{0}], [{1}]) - Failed to process action response", Convert.ToChar(sub), Dump.dump(data));
				return;
			}

            ATLog.i(TAG, LEVEL, "INFO. procAction([{0}], [{1}])", Convert.ToChar(sub), Dump.dump(data));
		}

		/// <summary>
		/// Decodes key and operation-mode events itself and forwards every other sub type raw to
		/// onEvent.
		/// </summary>
		private void procEvent(int sub, byte[] data)
		{
			switch (sub)
			{
                case ActProtocolEvent.EVENT_KEY :

                    if (mListener != null)
                    {
                        byte keyCode = 0;
                        byte keyState = 0;

                        // Payload layout depends on the device type and firmware version read from
                        // the static Version class.
                        if (Version.getDeviceType() == DeviceType.ATS3 || Version.getDeviceType() == DeviceType.ATS8)
                        {
                            // ATS3 or ATS8 at or above ATS_V_4_1_0_9 send a 3-byte payload with
                            // the code at index 0 and the state at index 2.
                            if (Version.getFullVersion() >= Version.ATS_V_4_1_0_9)
                            {
                                // A length mismatch drops the event and returns before the final
                                // info log.
                                if (data.Length != 3)
                                {
                                    ATLog.e(TAG, "invalid data length - [{0}]", Dump.dump(data));
                                    return;
                                }

                                keyCode = data[0];
                                keyState = data[2];
                            }
                            else
                            {
                                // Older ATS3 and ATS8 firmware uses a 7-byte layout with the code
                                // at index 4 and the state at index 6.
                                if (data.Length != 7)
                                {
                                    ATLog.e(TAG, "invalid data length - [{0}]", Dump.dump(data));
                                    return;
                                }

                                keyCode = data[4];
                                keyState = data[6];
                            }
                        }
                        else
                        {
                            // All other device types use the same 7-byte layout.
                            if (data.Length != 7)
                            {
                                ATLog.e(TAG, "invalid data length - [{0}]", Dump.dump(data));
                                return;
                            }

                            keyCode = data[4];
                            keyState = data[6];
                        }

                        // Bytes are compared with the character codes '0' and '1'. A 7-byte
                        // payload with '0' at index 4 and '1' at index 6 is forwarded as
                        // ('0','1'); any other code, or a state outside '0' and '1', is dropped.
                        if (keyCode != '0' || (keyState != '0' && keyState != '1'))
                        {
                            ATLog.e(TAG, "invalid data - [{0}]", Dump.dump(data));
                            return;
                        }

                        mListener.onKeyEvent(keyCode, keyState);                        
                    }

                    break;

                case ActProtocolEvent.EVENT_MODE_OPERATION :

                    if (mListener != null)
                    {
                        // The payload is read as UTF-8 decimal text: "2" becomes 2, which is then
                        // mapped to an OperationMode through EnumExtension.valueOf.
                        int mode = Convert.ToInt32(Encoding.UTF8.GetString(data));
                        mListener.onOperationModeChanged((OperationMode)EnumExtension.valueOf(typeof(OperationMode), mode), null);
                    }

                    break;

                // Unrecognised sub types reach the listener unchanged, so it must handle the raw
                // bytes itself.
                default:

                    if (mListener != null)
                    {
                        mListener.onEvent(sub, data);
                    }

                    break;
			}

            // Reached only when no branch returned early.
            ATLog.i(TAG, LEVEL, "INFO. procEvent([{0}], [{1}])", Convert.ToChar(sub), Dump.dump(data));
		}

		#endregion
    }
}
