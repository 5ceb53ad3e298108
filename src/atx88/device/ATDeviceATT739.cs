namespace com.draderio.lib.atx88.device
{
	using com.draderio.lib.atx88.protocol;
	using com.draderio.lib.atx88.types;
	using com.draderio.lib.protocol;
	using com.draderio.lib.reader;
	using com.draderio.lib.reader.device;
	using com.draderio.lib.reader.parameters;
	using com.draderio.lib.reader.types;
	using com.draderio.lib.transport;
	using com.draderio.lib.transport.types;
	using com.draderio.lib.types;
	using com.draderio.lib.util.converts;
	using com.draderio.lib.util.diagnotics;
	using System;
	using System.Text;
	using Version = com.draderio.lib.util.Version;

	public class ATDeviceATT739 : ATDevice, ATransport.IBufferControlEventListener, IProtocolEventListener
	{
		/// <summary>
		/// This field is static, so every instance shares one listener, and each new instance
		/// replaces the listener its siblings report to. All event callbacks below read it and skip
		/// delivery while it is null.
		/// </summary>
		public static ATDeviceATT739.IDeviceEventListener mListener = null;

		private static readonly int DEFAULT_TIMEOUT = 3000;
		private static readonly int RETRY_COUNT = 3;
		private static readonly int RETRY_INTERVAL = 500;

		private static readonly int MIN_BUFFER = 1024;
		private static readonly int MAX_BUFFER = 4096;

		private ATEAReader mReader = null;
		private int mTimeout;

		/// <summary>
		/// 연결 상태 변화에 대한 이벤트 수신 인터페이스
		/// </summary>
		public interface IDeviceEventListener
		{
			/// <summary>
			/// 연결 상태 변화에 대한 이벤트 콜백 인터페이스
			/// </summary>
			/// <param name="state">상태</param>
			/// <param name="parameters">파라메터</param>
			void onStateChanged(ConnectState state, object parameters);

			/// <summary>
			/// 동작 상태 변화에 대한 이벤트 콜백 인터페이스
			/// </summary>
			/// <param name="code">상태</param>
			/// <param name="action">동작</param>
			/// <param name="parameters">파라메터</param>
			void onActionChanged(ResultCode code, ActionType action, object parameters);

			/// <summary>
			/// 동작 모드 변화에 대한 이벤트 콜백 인터페이스
			/// </summary>
			/// <param name="mode">동작 모드</param>
			/// <param name="parameters">파라메터</param>
			void onOperationModeChanged(OperationMode mode, object parameters);

			/// <summary>
			/// 배터리 충전 상태 변화에 대한 이벤트 콜백 인터페이스
			/// </summary>
			/// <param name="batteryState">배터리 충전 상태</param>
			/// <param name="parameters">파라메터</param>
			void onBatteryState(int batteryState, object parameters);

			/// <summary>
			/// 일반 이벤트에 대한 이벤트 콜백 인터페이스
			/// </summary>
			/// <param name="sub">Sub Command</param>
			/// <param name="data">데이터</param>
			void onEvent(int sub, byte[] data);

			/// <summary>
			/// 키 이벤트에 대한 이벤트 콜백 인터페이스
			/// </summary>
			/// <param name="keyCode">키 코드</param>
			/// <param name="keyState">키 상태</param>
			void onKeyEvent(byte keyCode, byte keyState);
		}

		/// <summary>
		/// 생성자
		/// </summary>
		/// <param name="transport">Transport 레이어</param>
		/// <param name="listener">이벤트 리스너</param>
		public ATDeviceATT739(ATransport transport, IDeviceEventListener listener) : base(transport)
		{
			// TAG is set first so that any log written by the later constructor steps is tagged
			// with this class name.
			TAG = typeof(ATDeviceATT739).Name;
			mListener = listener;

			// This registers this instance for the transport's buffer events, with thresholds of
			// 1024 and 4096 bytes. It runs before the protocol layer is created, so onOverflow and
			// onUnderflow can already arrive while mProtocol is still unset.
			transport.setBufferControlListener(MIN_BUFFER, MAX_BUFFER, this);

			// 프로토콜 레이어 포인트 생성
			mProtocol = new ATProtocolATT739(transport, this);

			// Every new instance starts with a 3000 ms command response timeout until setTimeout
			// changes it.
			mTimeout = DEFAULT_TIMEOUT;
		}

		/// <summary>
		/// 프로토콜 레이어에 대한 포인터 반환
		/// </summary>
		/// <returns>프로토콜 레이어 포인터</returns>
		public ATProtocolATT739 getProtocol()
		{
			// The cast relies on the constructor having stored an ATProtocolATT739 in mProtocol.
			// If a protocol of any other type is stored there, every call that goes through
			// getProtocol throws InvalidCastException.
			return (ATProtocolATT739)mProtocol;
		}

		/// <summary>
		/// 명령 응답 요구 타임아웃 설정 값을 반환합니다.
		/// </summary>
		/// <returns>명령 응답 요구 타임아웃 설정 값</returns>
		public int getTimeout()
		{
			return mTimeout;
		}

		/// <summary>
		/// 명령 응답 요구 타임아웃 값을 설정합니다.
		/// </summary>
		/// <param name="timeout">명령 응답 요구 타임아웃 설정 값</param>
		public void setTimeout(int timeout)
		{
			mTimeout = timeout;
		}

		#region 동작 관련 함수들
		/// <summary>
		/// 동작 - 저장된 태그 로딩
		/// </summary>
		/// <returns>성공 여부</returns>
		public ResultCode loadStoredTag()
		{
			ResultCode code = ResultCode.NoError;
			// The command is the pair 'a','L'. ResultCode.NoError means the post succeeded, and any
			// other code is logged and handed back to the caller unchanged.
			if ((code = getProtocol().post((byte)'a', (byte)'L', null)) != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. loadStoredTag() - Failed to send action [{0}]", code);
				return code;
			}

			ATLog.i(TAG, LEVEL, "INFO. loadStoredTag()");

			return ResultCode.NoError;
		}

		/// <summary>
		/// 동작 - 스캔된 태그를 저장장치에 저장 
		/// </summary>
		/// <param name="datas">저장할 태그</param>
		/// <returns>성공 여부</returns>
		public ResultCode saveStoredTag(StoredDataList datas)
		{
			ResultCode code = ResultCode.NoError;
			// A null or empty list is rejected with INVALID_PARAM before anything is sent. The
			// null check must stay first, because the log line reads Count.
			if (datas == null || datas.Count == 0)
			{
				ATLog.e(TAG, "ERROR. saveStoredTag({0}) - Failed to invalid parameter [{1}]", datas == null ? 0 : datas.Count, ResultCode.InvalidParameter);
				return ResultCode.InvalidParameter;
			}

			// The post only reports whether the command was sent. The outcome of the action on the
			// device arrives later through procAction and onActionChanged.
			if ((code = getProtocol().post((byte)'a', (byte)'T', null)) != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. saveStoredTag({0}) - Failed to send action [{1}]", datas.Count, code);
				return code;
			}

			ATLog.i(TAG, LEVEL, "INFO. saveStoredTag({0})", datas.Count);

			return ResultCode.NoError;
		}

		/// <summary>
		/// 동작 - 저장된 태그 제거 
		/// </summary>
		/// <returns>성공 여부</returns>
		public ResultCode removeAllStoredTag()
		{
			ResultCode code = ResultCode.NoError;
			// The command pair 'a','D' is sent as the action that removes the stored tags. Failure
			// handling is the same as in loadStoredTag.
			if ((code = getProtocol().post((byte)'a', (byte)'D', null)) != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. removeAllStoredTag() - Failed to send action [{0}]", code);
				return code;
			}

			ATLog.i(TAG, LEVEL, "INFO. removeAllStoredTag()");

			return ResultCode.NoError;
		}

		/// <summary>
		/// 동작 - 호스트 제어권 해지
		/// </summary>
		/// <returns>성공 여부</returns>
		public ResultCode releaseHost()
		{
			ResultCode code = ResultCode.NoError;
			// The command pair 'a','b' is sent to release host control. Send failures are returned
			// to the caller without a retry.
			if ((code = getProtocol().post((byte)'a', (byte)'b', null)) != ResultCode.NoError)
			{
				ATLog.e(TAG, "ERROR. releaseHost() - Failed to send action [{0}]", code);
				return code;
			}

			ATLog.i(TAG, LEVEL, "INFO. releaseHost()");

			return ResultCode.NoError;
		}

		/// <summary>
		/// 동작 - 초기화
		/// </summary>
		/// <returns>성공 여부</returns>
		public ResultCode reset()
		{
			ATLog.i(TAG, LEVEL, "INFO. reset()");

			return ResultCode.NoError;
		}

		/// <summary>
		/// 동작 - 파라메터 초기화
		/// </summary>
		/// <returns>성공 여부</returns>
		public ResultCode resetParams()
		{
			// This delegates to the protocol layer and always reports NONE, whatever that call
			// does.
			getProtocol().resetParams();

			ATLog.i(TAG, LEVEL, "INFO. resetParams()");

			return ResultCode.NoError;
		}
		#endregion 동작 관련 함수들

		#region Generic 함수들
		/// <summary>
		/// Generic - 펌웨어 버전
		/// </summary>
		/// <returns>펌웨어 버전</returns>
		public override string getVersion()
		{
			return getProtocol().getVersion();
		}

		/// <summary>
		/// Generic - Buzzer 설정 
		/// </summary>
		/// <returns>BUZER 설정 값</returns>
		public int getBuzzer()
		{
			return 0;
		}

		/// <summary>
		/// Generic - Buzzer 설정
		/// </summary>
		/// <param name="value">BUZER 설정 값</param>
		public void setBuzzer(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setBuzzer({0})", value);
		}

		/// <summary>
		/// Generic - BLE 펌웨어 버전
		/// </summary>
		/// <returns>펌웨어 버전</returns>
		public string getBleVersion()
		{
			String version = "";

			ATLog.i(TAG, LEVEL, "INFO. getBleVersion() - [{0}]", version);

			return version;
		}

		/// <summary>
		/// Generic - LCD 백라이트 표시 시간 설정 
		/// </summary>
		/// <returns>LCD 백라이트 표시 시간 설정</returns>
		public int getDisplayOffTime()
		{
			return 0;
		}

		/// <summary>
		/// Generic - LCD 백라이트 표시 시간 설정
		/// </summary>
		/// <param name="value">LCD 백라이트 표시 시간 설정</param>
		public void setDisplayOffTime(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setDisplayOffTime({0})", value);
		}

		/// <summary>
		/// Generic - Fower-Off 시간 설정
		/// </summary>
		/// <returns>Fower-Off 시간 설정</returns>
		public int getAutoOffTime()
		{
			return 0;
		}

		/// <summary>
		/// Generic - Fower-Off 시간 설정
		/// </summary>
		/// <param name="value">Fower-Off 시간 설정</param>
		public void setAutoOffTime(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setAutoOffTime({0})", value);
		}

		/// <summary>
		/// Generic - Notification 시간 설정
		/// </summary>
		/// <returns>Notification 시간 설정</returns>
		public int getNotifyTerm()
		{
			BitConvert.toBytes("notmode");

			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getNotifyTerm() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - Notification 시간 설정
		/// </summary>
		/// <param name="value">Notification 시간 설정</param>
		public void setNotifyTerm(int value)
		{
			BitConvert.toBytes(string.Format("{0},{1}", "notmode", value));

			ATLog.i(TAG, LEVEL, "INFO. setNotifyTerm({0})", value);
		}

		/// <summary>
		/// Generic - Notification에 대한 버튼 옵션 설정 
		/// </summary>
		/// <returns>Notification에 대한 옵션 설정 값</returns>
		public int getButtonNotify()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getButtonNotify() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - Notification에 대한 버튼 옵션 설정
		/// </summary>
		/// <param name="value">Notification에 대한 옵션 설정 값</param>
		public void setButtonNotify(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setButtonNotify({0})", value);
		}

		/// <summary>
		/// Generic - Notification 알림 설정 
		/// </summary>
		/// <returns>Notification 알림 설정 값</returns>
		public int getAlertNotify()
		{
			int value = 0;
			// The alert setting is read from the protocol's buzzer control value, so the alert
			// setting and the buzzer control are the same setting.
			value = getProtocol().getBuzerControl();

			ATLog.i(TAG, LEVEL, "INFO. getAlertNotify() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - Notification 알림 설정
		/// </summary>
		/// <param name="value">Notification 알림 설정 값</param>
		public void setAlertNotify(int value)
		{
			// Writing the alert setting writes the protocol's buzzer control value.
			getProtocol().setBuzerControl(value);

			ATLog.i(TAG, LEVEL, "INFO. setAlertNotify({0})", value);
		}

		/// <summary>
		/// Generic - 스캔모드 설정(Barcode/RFID) 
		/// </summary>
		/// <param name="mode">스캔모드 설정 값</param>
		public override void setReaderMode(int mode)
		{
			getProtocol().setReaderMode(mode);

			ATLog.i(TAG, LEVEL, "INFO. setReaderMode({0})", mode);
		}

		/// <summary>
		/// Generic - 스캔모드 설정
		/// </summary>
		/// <returns>스캔모드 설정 값</returns>
		public override int getReaderMode()
		{
			int value = 0;
			value = getProtocol().getReaderMode();

			ATLog.i(TAG, LEVEL, "INFO. getReaderMode()={0}", value);

			return value;
		}

		/// <summary>
		/// Generic - 키동작 설정 
		/// </summary>
		/// <returns>키동작 설정 값</returns>
		public int getKeyAction()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getKeyAction() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 키동작 설정
		/// </summary>
		/// <param name="value">키동작 설정 값</param>
		public void setKeyAction(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setKeyAction({0})", value);
		}

		/// <summary>
		/// Generic - 배터리 잔여량 설정 
		/// </summary>
		/// <returns>배터리 잔여량 설정 값</returns>
		public int getBatteryRemains()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getBatteryRemains() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 배터리 전원 설정 
		/// </summary>
		/// <returns>배터리 전원 설정 값</returns>
		public int getBatteryPercentage()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getBatteryPercentage() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 시간 설정 
		/// </summary>
		/// <returns>시간 설정 값</returns>
		public string getTime()
		{
			string value = null;
			ATLog.i(TAG, LEVEL, "INFO. getTime() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 시간 설정싱
		/// </summary>
		/// <param name="value">시간 설정 값</param>
		public void setTime(string value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setTime([{0}])", value);
		}

		/// <summary>
		/// Generic - 긷렬 번호 확인
		/// </summary>
		/// <returns>시리얼 번호 설정 값</returns>
		public string getSerialNo()
		{
			return getProtocol().getSerialNo();
		}

		/// <summary>
		/// Generic - 시리얼 번호 설정
		/// </summary>
		/// <param name="value">시리얼 번호 설정 값</param>
		public void setSerialNo(string value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setSerialNo([{0}])", value);
		}

		/// <summary>
		/// Generic - 스캔된 태그 저장 옵션 설정 
		/// </summary>
		/// <returns>스캔된 태그 저장 옵션 설정 값</returns>
		public int getStoredMode()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getStoredMode() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 스캔된 태그 저장 옵션 설정
		/// </summary>
		/// <param name="value">스캔된 태그 저장 옵션 설정 값</param>
		public void setStoredMode(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setStoredMode({0})", value);
		}

		/// <summary>
		/// Generic - 스캔된 태그 자동 저장 설정 
		/// </summary>
		/// <returns>스캔된 태그 자동 저장 설정 값</returns>
		public int getAutoSaveMode()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getAutoSaveMode() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 스캔된 태그 자동 저장 설정
		/// </summary>
		/// <param name="value">스캔된 태그 자동 저장 설정 값</param>
		public void setAutoSaveMode(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setAutoSaveMode({0})", value);
		}

		/// <summary>
		/// Generic - 저장된 스캔 태그의 개수 설정 
		/// </summary>
		/// <returns>저장된 스캔 태그의 개수 설정 값</returns>
		public int getStoredDataCount()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getStoredDataCount() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - USER-DATA와 방사설정
		/// </summary>
		/// <returns>USER-DATA</returns>
		public string getRegister()
		{
			string value = "";

			ATLog.i(TAG, LEVEL, "INFO. getRegister() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - USER-DATA와 방사설정
		/// </summary>
		/// <param name="value">USER-DATA</param>
		public void setRegister(string value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setRegister([{0}])", value);
		}

		/// <summary>
		/// Generic - Barocde Power 설정 
		/// </summary>
		/// <returns>Barocde Power 설정 값</returns>
		public int getBarocdePowerState()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getBarocdePowerState() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - Barocde Power 설정
		/// </summary>
		/// <param name="value">Barocde Power 설정 값</param>
		public void setBarocdePowerState(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setBarocdePowerState({0})", value);
		}

		/// <summary>
		/// Generic - Barcode 동작 설정 
		/// </summary>
		/// <returns>Barcode 동작 설정 값</returns>
		public int getBarcodeState()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getBarcodeState() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - Barcode 동작 설정
		/// </summary>
		/// <param name="value">Barcode 동작 설정 값</param>
		public void setBarcodeState(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setBarcodeState({0})", value);
		}

		/// <summary>
		/// Generic - 장치 동작 모드 설정 
		/// </summary>
		/// <returns>장치 동작 모드 설정 값</returns>
		public int getOperationMode()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getOperationMode() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 장치 동작 모드 설정
		/// </summary>
		/// <param name="value">장치 동작 모드 설정 값</param>
		public void setOperationMode(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setOperationMode({0})", value);
		}

		/// <summary>
		/// Generic - 스캔모드 설정(Host/Remote) 
		/// </summary>
		/// <returns>스캔모드 설정 값</returns>
		public int getRemoteMode()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getRemoteMode() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 스캔모드 설정
		/// </summary>
		/// <param name="value">스캔모드 설정 값</param>
		public void setRemoteMode(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setRemoteMode({0})", value);
		}

		/// <summary>
		/// Generic - 통신 인터페이스 설정 
		/// </summary>
		/// <returns>통신 인터페이스 설정 값</returns>
		public int getCommType()
		{
			int value = 0;

			ATLog.i(TAG, LEVEL, "INFO. getCommType() - [{0}]", value);

			return value;
		}

		/// <summary>
		/// Generic - 통신 인터페이스 설정
		/// </summary>
		/// <param name="value">통신 인터페이스 설정 값</param>
		public void setCommType(int value)
		{
			ATLog.i(TAG, LEVEL, "INFO. setCommType({0})", value);
		}

		/// <summary>
		/// Generic - 제품 출고후 옵션 확인 모듈 초기화
		/// </summary>
		public void initModuleInfo()
		{
			byte[] request = BitConvert.toBytes("actoryGetCrc");
		}

		/// <summary>
		/// Generic - 제품 출고후 옵션 확인모듈
		/// </summary>
		/// <param name="type">장치 타입</param>
		/// <returns>장치 옵션</returns>
		public int getModuleInfo(DeviceOptionType type)
		{
			// The type argument is not examined, so every type yields the numeric value of
			// DeviceOptionType.Customer.
			return (int)DeviceOptionType.Customer;
		}
		#endregion Generic 함수들

		#region Transport 이벤트 핸들러 (null margin이 발생했을 때 불리는 함수들)
		/// <summary>
		/// [Transport] Buffer 버퍼 오버플로우 이벤트 처리
		/// </summary>
		public void onOverflow()
		{
			ATLog.i(TAG, LEVEL, "EVENT. onOverflow()");
		}

		/// <summary>
		/// [Transport] Buffer 버퍼 언더플로우 이벤트 처리
		/// </summary>
		public void onUnderflow()
		{
			ATLog.i(TAG, LEVEL, "EVENT. onUnderflow()");
		}
		#endregion Transport 이벤트 핸들러 (null margin이 발생했을 때 불리는 함수들)

		#region Protocol 이벤트 핸들러 (데이터 전송 결과가 왔을때 쓰레드 기반으로 불리는 함수들)
		/// <summary>
		/// [Protocol] 이벤트 처리
		/// </summary>
		public void onEvent(int cmd, int sub, byte[] data)
		{
			// cmd is compared against character codes. Commands other than 'A' and 'e' are not
			// dispatched, but they still reach the log line below.
			switch (cmd)
			{
				case 'A': procAction(sub, data); break;
				case 'e': procEvent(sub, data); break;
			}

			// The log is written after dispatch, so it follows any listener callback.
			// Convert.ToChar throws OverflowException for a value outside the char range, and that
			// exception is not caught here.
			ATLog.i(TAG, LEVEL, "EVENT. onEvent([{0}], [{1}], [{2}])", Convert.ToChar(cmd), Convert.ToChar(sub), Dump.dump(data));
		}

		/// <summary>
		/// [Protocol] 동작 이벤트 처리
		/// </summary>
		/// <param name="sub">Sub Command</param>
		/// <param name="data">데이터</param>
		public void procAction(int sub, byte[] data)
		{
			try
			{
				// Parsing the result, converting the enum and the listener call all sit inside
				// this try. An exception thrown by the listener is therefore also logged as a
				// failed response, and the INFO log below is skipped.
				ResultCode code = Response.getResultCode(data);
				// The sub command code is mapped directly to an ActionType value. The catch below
				// handles the case where the code matches no ActionType.
				ActionType action = (ActionType)EnumExtension.valueOf(typeof(ActionType), sub);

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
		/// [Protocol] 일반 이벤트 처리
		/// </summary>
		/// <param name="sub">Sub Command</param>
		/// <param name="data">데이터</param>
		private void procEvent(int sub, byte[] data)
		{
			switch (sub)
			{
				case 'B':
					{
						if (mListener != null)
						{
							byte keyCode = 0;
							byte keyState = 0;

							// On ATD200 and ATD205 devices with firmware at ATS_V_4_1_0_9 or
							// later, the key payload is 3 bytes, with the key code at index 0 and
							// the state at index 2. All other devices send 7 bytes, with the key
							// code at index 4 and the state at index 6.
							if ((Version.getDeviceType() == DeviceType.ATD200 || Version.getDeviceType() == DeviceType.ATD205) &&
								(Version.getFullVersion() >= (Version.ATS_V_4_1_0_9)))
							{
								// A payload of the wrong length is dropped without calling the
								// listener. Returning here also skips the trailing INFO log.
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
								if (data.Length != 7)
								{
									ATLog.e(TAG, "invalid data length - [{0}]", Dump.dump(data));
									return;
								}

								keyCode = data[4];
								keyState = data[6];
							}

							// Only the ASCII key code '0' with the ASCII state '0' or '1' is
							// forwarded, for example the 3-byte payload '0',x,'1'. Any other value
							// is logged and dropped.
							if (keyCode != '0' || (keyState != '0' && keyState != '1'))
							{
								ATLog.e(TAG, "invalid data - [{0}]", Dump.dump(data));
								return;
							}

							// The raw ASCII bytes are passed on as they are, so listeners receive
							// 0x30 or 0x31 rather than 0 or 1.
							mListener.onKeyEvent(keyCode, keyState);
						}
						break;
					}
				case 'o':
					{
						if (mListener != null)
						{
							// The payload is decimal text. For example, the bytes "12" parse to
							// 12. A payload that is not numeric throws FormatException, and this
							// method does not catch it.
							int mode = Convert.ToInt32(Encoding.UTF8.GetString(data));

							// The parsed integer is mapped to an OperationMode through
							// EnumExtension.valueOf, so the value must match a mode the enum
							// defines.
							mListener.onOperationModeChanged((OperationMode)EnumExtension.valueOf(typeof(OperationMode), mode), null);
						}
						break;
					}
				default:
					{
						if (mListener != null)
						{
							// Sub commands with no dedicated handler are forwarded with their raw
							// payload, so the listener must interpret them itself.
							mListener.onEvent(sub, data);
						}
						break;
					}
			}

			ATLog.i(TAG, LEVEL, "INFO. procEvent([{0}], [{1}])", Convert.ToChar(sub), Dump.dump(data));
		}
		#endregion Protocol 이벤트 핸들러 (데이터 전송 결과가 왔을때 쓰레드 기반으로 불리는 함수들)
	}
}
