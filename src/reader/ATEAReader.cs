using System;
using com.draderio.lib.device;
using com.draderio.lib.module.barcode;
using com.draderio.lib.module.rfid.hf;
using com.draderio.lib.module.rfid.uhf;
using com.draderio.lib.protocol;
using com.draderio.lib.reader.device;
using com.draderio.lib.reader.events;
using com.draderio.lib.reader.parameters;
using com.draderio.lib.reader.protocol;
using com.draderio.lib.reader.types;
using com.draderio.lib.transport;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.reader
{
    /// <summary>
    /// @interface ATEAReader
    /// 
    /// @brief EA(External Accessory) Reader의 기본 기능 정의
    /// 
    /// @version Release 1.0.0
    /// </summary>
    public abstract class ATEAReader : IReader, ATransport.IConnectStateEventListener
    {
        protected string TAG;

        protected static readonly int LEVEL = ATLog.L1;

        protected static readonly int RETRY_COUNT = 3;
        protected static readonly int DEFALT_BATTERY_CHECK_INTERVAL = 500;
        private static readonly int DEFALT_BATTERY_CHECK_INTERVAL_FOR_WIFI = 5000;

        protected readonly string SERIAL_NO_PWD = "<SERIAL_NO_PASSWORD>";

        private int mRefCount;
        private int mSessionId;
        private ATEAReaderEventManager mListeners;
        protected ATransport mTransport;
        protected ATDevice mDevice;
        protected ATRfidUhf mRfidUhf;
        protected ATRfidHf mRfidHf;
        protected ATBarcode mBarcode;
        private ConnectState mState;
        private ConnectState mBackupState;
        protected ActionState mAction;
        protected ActionState mLastAction;
        protected string mVersion;
        protected ResultCode mLastError;

        protected int mCheckInterval;
        protected int mFailCount;
        protected long mLastTime;
        protected bool mIsDisconnecting;

        /// <summary>
        /// Each reader starts disconnected and idle with session id 0, and registers itself as the
        /// transport's state listener so connection changes reach onStateChanged.
        /// </summary>
        public ATEAReader(ATransport transport)
        {
            TAG = typeof(ATEAReader).Name;

            mSessionId = 0;

            mRefCount = 0;
            mListeners = new ATEAReaderEventManager();
            mTransport = transport;
            mDevice = null;
            mRfidUhf = null;
            mRfidHf = null;
            mBarcode = null;
            mState = ConnectState.Disconnected;
            mBackupState = mState;

            mAction = ActionState.Stop;
            mLastAction = ActionState.Stop;
            mVersion = "";
            mLastError = ResultCode.NoError;
            // Wi-Fi readers are polled for battery every 5000 ms and other links every 500 ms, ten
            // times less often over Wi-Fi.
            if(mTransport.getConnectType() == ConnectType.Wifi)
            {
                mCheckInterval = DEFALT_BATTERY_CHECK_INTERVAL_FOR_WIFI;
            }
            else
            {
                mCheckInterval = DEFALT_BATTERY_CHECK_INTERVAL;
            }
            mFailCount = 0;
            mLastTime = 0;
            mIsDisconnecting = false;
            transport.setStateListener(this);
        }

        /// <summary>
        /// This overload leaves mRfidUhf, mRfidHf, mBarcode, mAction and mLastAction at their field
        /// defaults rather than assigning them.
        /// </summary>
        public ATEAReader(int sessionId, ATransport transport)
        {
            TAG = typeof(ATEAReader).Name;

            mSessionId = sessionId;

            mRefCount = 0;
            mListeners = new ATEAReaderEventManager();
            mTransport = transport;
            mDevice = null;
            mState = ConnectState.Disconnected;
            mBackupState = mState;
            mVersion = "";
            mLastError = ResultCode.NoError;
            if (mTransport.getConnectType() == ConnectType.Wifi)
            {
                mCheckInterval = DEFALT_BATTERY_CHECK_INTERVAL_FOR_WIFI;
            }
            else
            {
                mCheckInterval = DEFALT_BATTERY_CHECK_INTERVAL;
            }
            mFailCount = 0;
            mLastTime = 0;
            mIsDisconnecting = false;
            // The listener is registered last, once every field it may read has been set.
            transport.setStateListener(this);
        }

        /// <summary>
        /// Holds the state captured by the most recent sleep(), so a subclass can compare it with
        /// the current state when a user wakes the reader again.
        /// </summary>
        protected ConnectState getBackupState()
        {
            return mBackupState;
        }

        /// <summary>
        /// @brief SESSION ID 획득 함수
        /// 
        /// @return 
        /// SESSION ID를 리턴한다.
        /// </summary>
        public int getSessionId()
        {
            return mSessionId;
        }

        /// <summary>
        /// @brief 전송 연결 관리자 획득 함수
        /// 
        /// @return 
        /// Reader가 연결된 전송 연결 관리자를 리턴한다.
        /// </summary>
        public ATransport getTransport()
        {
            return mTransport;
        }

        /// <summary>
        /// @brief 연결 장치 종류 획득 함수
        /// 
        /// @return 
        /// Reader 장치 종류를 리턴한다.
        /// </summary>
        public DeviceType getDeviceType()
        {
            return mTransport.getDeviceType();
        }

        /// <summary>
        /// @brief 연결 장치 이름 획득 함수
        /// 
        /// @return 
        /// Reader 장치의 이름을 리턴한다.
        /// </summary>
        public string getDeviceName()
        {
            return mTransport.getDeviceName();
        }

        /// <summary>
        /// @brief 연결 장치 주소 획득 함수
        /// 
        /// @return 
        /// Reader 장치의 주소를 리턴한다.
        /// </summary>
        public string getAddress()
        {
            return mTransport.getAddress();
        }

        /// <summary>
        /// @brief 연결 장치 연결 종류를 획득 함수
        /// 
        /// @return 
        /// Reader 장치와 연결 종류를 리턴한다.
        /// </summary>
        public ConnectType getConnectType()
        {
            return mTransport.getConnectType();
        }

        /// <summary>
        /// @brief 연결 장치 연결 상태 획득 함수
        /// 
        /// @return 
        /// Reader 장치의 연결 상태를 리턴한다.
        /// </summary>
        public ConnectState getState()
        {
            // This reads the live state from the transport, not mState, so the two can differ
            // until onReaderStateChanged has run.
            return mTransport.getState();
        }

        /// <summary>
        /// @brief Reader 펌웨어 버전 획득 함수
        /// 
        /// @return 
        /// Reader의 펌웨어 버전을 리턴한다.
        /// </summary>
        public string getVersion()
        {
            return mVersion;
        }

        /// <summary>
        /// @brief Reader 동작 상태 획득 함수 
        /// 
        /// @return 
        /// Reader 장치의 동작 상태 값을 리턴한다.
        /// </summary>
        public ActionState getAction() 
        {
            return mAction;
        }

        /// <summary>
        /// @brief Reader 동작 상태 지정 함수
        /// 
        /// @param[in] state
        /// Reader 장치의 동작상태 값
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void setAction(ActionState state)
        {
            mAction = state;
        }

        /// <summary>
        /// @brief Reader 장치 배터리 검사 주기 획득 함수
        /// 
        /// @return 
        /// Reader 장치 배터리 검사 주기(ms)를 리턴한다.
        /// </summary>
        public int getCheckInterval()
        {
            return mCheckInterval;
        }

        /// <summary>
        /// The interval is fixed by the constructor; this call leaves mCheckInterval unchanged.
        /// </summary>
        public void setCheckInterval(int interval)
        {
            
        }

        /// <summary>
        /// @brief 통신 에러 발생 함수
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void checkError()
        {
            // Every failure raises the count and stamps the time; disconnect only happens on the
            // fourth failure in a row, because the test is greater than RETRY_COUNT (3).
            mFailCount++;
            // Environment.TickCount is a signed 32-bit millisecond count that wraps, so
            // differences against mLastTime should be taken with care.
            mLastTime = Environment.TickCount;
            if (mFailCount > RETRY_COUNT)
            {
                disconnect();
            }
        }

        /// <summary>
        /// @brief 통신 상태 정상 복귀 함수
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void resetError()
        {
            // A single success clears the streak, so three failures followed by one success never
            // disconnect.
            mFailCount = 0;
            mLastTime = Environment.TickCount;
        }

        /// <summary>
        /// @brief 마지막 에러 획득 함수
        /// 
        /// @return 
        /// Reader 장치의 마지막 에러 값을 리턴한다.
        /// </summary>
        public ResultCode getLastError()
        {
            return mLastError;
        }

        /// <summary>
        /// @brief 마지막 에러 지정 함수
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void setLastError(ResultCode code)
        {
            mLastError = code;
        }

        /// <summary>
        /// @brief 프로토콜 획득 함수
        /// 
        /// @return 
        /// Reader 장치에서 사용하는 프로토콜 객체를 리턴한다.
        /// </summary>
        public IProtocol getProtocol()
        {
            // Throws if called before a subclass has assigned mDevice.
            return mDevice.getProtocol();
        }

        /// <summary>
        /// @brief UHF RFID 모듈 획득 함수
        /// 
        /// @return 
        /// UHF RFID 모듈 객체를 리턴한다.
        /// </summary>
        public ATRfidUhf getRfidUhf()
        {
            return mRfidUhf;
        }

        /// <summary>
        /// @brief HF RFID 모듈 획득 함수
        /// 
        /// @return 
        /// HF RFID 모듈 객체를 리턴한다.
        /// </summary>
        public ATRfidHf getRfidHf()
        {
            return mRfidHf;
        }

        /// <summary>
        /// @brief Barcode 모듈 획득 함수
        /// 
        /// @return 
        /// Barcode 모듈 객체를 리턴한다.
        /// </summary>
        public ATBarcode getBarcode()
        {
            return mBarcode;
        }

        /// <summary>
        /// @brief Reader 인스턴스 소멸 처리 함수
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void destroy()
        {
            // Each module is optional and destroyed only if it was created; listeners go last so
            // module teardown can still raise events.
            if(mRfidUhf != null)
            {
                mRfidUhf.destroy();
            }

            if (mRfidHf != null)
            {
                mRfidHf.destroy();
            }

            if (mBarcode != null)
            {
                mBarcode.destroy();
            }

            mListeners.destroy();
        }

        /// <summary>
        /// @brief Reader 인스턴스 참조 증가 함수
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void wakeUp()
        {
            // The reference count records how many users hold the reader; isEmptyRef tells
            // subclasses when the last one has gone.
            mRefCount++;
        }

        /// <summary>
        /// @brief Reader 인스턴스 참조 증가 함수
        /// 
        /// @param[in] listener
        /// Reader 이벤트 리스너 객체
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void wakeUp(IATEAReaderEventListener listener)
        {
            // The listener is added before the count rises so it receives any event sent during
            // wake-up.
            mListeners.addListener(listener);
            wakeUp();
        }

        /// <summary>
        /// @brief Reader 인스턴스 참조 감소 함수
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void sleep()
        {
            // Extra sleep calls are clamped at zero so a later wakeUp always brings the count back
            // to one.
            mRefCount--;
            if (mRefCount < 0)
            {
                mRefCount = 0;
            }
            // The state is saved on every release so getBackupState reflects the moment of the
            // last sleep.
            mBackupState = mState;
        }

        /// <summary>
        /// @brief Reader 인스턴스 참조 감소 함수
        /// 
        /// @param[in] listener
        /// Reader 이벤트 리스너 객체
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void sleep(IATEAReaderEventListener listener)
        {
            // The listener is removed first, so it gets no further events while the count drops.
            mListeners.removeListener(listener);
            sleep();
        }

        protected bool isEmptyRef()
        {
            return mRefCount == 0;
        }

        /// <summary>
        /// @brief Reader 이벤트 리스너 추가 함수
        /// 
        /// @param[in] listener
        /// Reader 이벤트 리스너 객체
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void addListener(IATEAReaderEventListener listener)
        {            
            mListeners.addListener(listener);
        }

        /// <summary>
        /// @brief Reader 이벤트 리스너 삭제 함수
        /// 
        /// @param[in] listener
        /// Reader 이벤트 리스너 객체
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void removeListener(IATEAReaderEventListener listener)
        {
            mListeners.removeListener(listener);
        }

        /// <summary>
        /// @brief Reader 이벤트 리스너 초기화 함수
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public void clearListener()
        {
            mListeners.clear();
        }

        public sealed override string ToString()
        {
            // The output is the device type followed by the address in angle brackets, for example
            // "TYPE<address>".
            return string.Format("{0}<{1}>", mTransport.getDeviceType(), mTransport.getAddress());
        }

        /// <summary>
        /// @brief Reader 초기화 처리 함수
        /// 
        /// @return 
        /// 초기화 완료 여부를 리턴한다.
        /// </summary>
        public abstract bool initReader();

        /// <summary>
        /// @brief Reader 초기화 처리 함수
        /// 
        /// @return 
        /// 초기화 완료 여부를 리턴한다.
        /// </summary>
        public abstract ResultCode reset();

        /// <summary>
        /// @brief Reader 기본 설정값 설정 함수
        /// 
        /// 저장되어 있는 Reader 장치 설정 값들을 초기화한다.
        /// 
        /// @return 
        /// 설정 성공 여부를 리턴한다.
        /// </summary>
        public abstract ResultCode defaultParameter();

        /// <summary>
        /// @brief Reader 저장된 데이터 획득 함수
        /// 
        /// Reader에 저장되어 있는 데이터를 요청한다.
        /// 
        /// @return 
        /// 설정 성공 여부를 리턴한다.
        /// </summary>
        public abstract ResultCode loadStoredData();

        /// <summary>
        /// @brief Reader 데이터 저장 함수
        /// 
        /// Reader에 데이터를 저장한다.
        /// 
        /// @return 
        /// 설정 성공 여부를 리턴한다.
        /// </summary>
        public abstract ResultCode saveStoredData(StoredDataList datas);

        /// <summary>
        /// @brief Reader 저장된 전체 데이터 삭제 함수
        /// 
        /// Reader에 저장되어 있는 전체 데이터를 삭제한다.
        /// 
        /// @return 
        /// 설정 성공 여부를 리턴한다.
        /// </summary>
        public abstract ResultCode removeAllStoreadData();


        /// <summary>
        /// @brief Reader 동작 모드 획득 함수
        /// 
        /// @return 
        /// Reader의 동작 모드를 리턴한다.
        /// </summary>
        public abstract OperationMode getOperationMode();

        /// <summary>
        /// @brief Reader 동작 모드 설정 함수
        /// 
        /// @param[in] mode
        /// Reader 동작 모드
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public abstract void setOperationMode(OperationMode mode);

        /// <summary>
        /// @brief Reader 버저 상태 획득 함수
        /// 
        /// @return 
        /// Reader의 버저 상태를 리턴한다.
        /// </summary>
        public abstract BuzzerState getBuzzer();

        /// <summary>
        /// @brief Reader 버저 상태 설정 함수
        /// 
        /// @param[in] state
        /// Reader 버저 상태
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public abstract void setBuzzer(BuzzerState state);

        /// <summary>
        /// @brief 핸드스캐너 트리거 키 사용 여부 획득 함수
        /// 
        /// @return 
        /// 핸드스캐너 트리거 키 사용 여부를 리턴한다.
        /// </summary>
        public abstract bool getUseActionKey();

        /// <summary>
        /// @brief 핸드스캐너 트리거 키 사용 여부 설정 함수
        /// 
        /// @param[in] enabled
        /// 핸드스캐너 트리거 키 사용 여부
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public abstract void setUseActionKey(bool enabled);

        /// <summary>
        /// @brief 배터리 상태 획득 함수
        /// 
        /// @return 
        /// 배터리 상태를 리턴한다.
        /// 
        /// @see BATTERY_NORMAL  
        /// @see BATTERY_CHARGE
        /// @see BATTERY_LOW_BATTERY  
        /// @see BATTERY_EMPTY
        /// </summary>
        public abstract int getBatteryState();

        /// <summary>
        /// @brief 배터리 잔량 획득 함수
        /// 
        /// @return 
        /// 배터리 잔량을 리턴한다. (0% ~ 100%)
        /// </summary>
        public abstract int getBatteryPercentage();

        /// <summary>
        /// @brief 자동전원차단 기능 유지 시간 획득 함수
        /// 
        /// @return 
        /// 자동전원차단 기능 유지 시간(0 ~ 255 분)을 리턴한다.
        /// </summary>
        public abstract int getAutoOffTime();

        /// <summary>
        /// @brief 자동전원차단 기능 유지 시간 설정 함수
        /// 
        /// @param[in] time
        /// 자동전원차단 기능 유지 시간(0 ~ 255 분)
        /// 
        /// @return 
        /// 없음.
        /// </summary>
        public abstract void setAutoOffTime(int time);

        /// <summary>
        /// setTime을 통해서 설정된 마지막 시간획득함수
        /// </summary>
        public abstract DateTime getTime();

        /// <summary>
        /// setTime에서 처리후 바로 정의하는 함수
        /// </summary>
        public abstract void setTime(DateTime time);

        /// <summary>
        /// 리더기의 시리얼번호 설정 함수
        /// </summary>
        /// <param name="serialNo">시리얼 번호를 숫자로 구성한 12자리 문자열</param>
        public abstract void setSerialNo(string serialNo, string password);
        
        public abstract string getSerialNo();

        /// <summary>
        /// 저장된 태그의 갯수
        /// </summary>
        public abstract int getStoredTagCount();

        /// <summary>
        /// 태그 데이터 저장 Mode 활성화 / 비활성화
        /// </summary>
        public abstract bool getStoredMode();

        /// <summary>
        /// 태그 데이터 저장 Mode 활성화 / 비활성화
        /// </summary>
        public abstract void setStoredMode(bool enabled);

        /// <summary>
        /// 트리거(버튼) 키 입력 후 통신 시간 초 옵션 획득 함수
        /// 
        /// @return 
        /// 트리거(버튼) 키 입력 후 통신 시간 초 옵션
        /// </summary>
        public abstract NotifyTimeType getButtonNotifyTime();

        /// <summary>
        /// 트리거(버튼) 키 입력 후 통신 시간 초 옵션 설정 함수
        /// 
        /// @return 
        /// 없음
        /// </summary>
        public abstract void setButtonNotifyTime(NotifyTimeType time);

        /// <summary>
        /// 트리거(버튼) 키 입력 후 통신 종료 시 알림 옵션 획득 함수
        /// 
        /// @return 
        /// 통신 종료 시 알림 옵션
        /// </summary>
        public abstract NotifyMethod getButtonNotify();

        /// <summary>
        /// 트리거(버튼) 키 입력 후 통신 종료 시 알림 멀티 옵션 설정
        /// 
        /// @return 
        /// 없음
        /// </summary>
        public abstract void setButtonNotify(NotifyMethod method);

        /// <summary>
        /// 알림 멀티 옵션 획득
        /// 
        /// @return 
        /// 알림 멀티 옵션
        /// </summary>
        public abstract NotifyMethod getAlertNotify();

        /// <summary>
        /// 알림 멀티 옵션 설정
        /// 
        /// @return 
        /// 없음
        /// </summary>
        public abstract void setAlertNotify(NotifyMethod method);

        public virtual int getReaderMode()
        {
            return mDevice.getReaderMode();
        }

        public virtual void setReaderMode(int mode)
        {
            mDevice.setReaderMode(mode);
        }

        /// <summary>
        /// @interface ConnectState
        /// 
        /// @brief Reader 연결 상태 전이 이벤트 리스너 객체가 구현해야 하는 메서드로 구성된 인터페이스
        /// </summary>
        public abstract void onStateChanged(ConnectState state, object parameters);

        /// <summary>
        /// Subclasses report state through here so the cached mState and the listener notification
        /// always change together.
        /// </summary>
        protected void onReaderStateChanged(ConnectState state, object parameters)
        {
            mState = state;
            mListeners.generateReaderStateChanged(this, state, parameters);
        }

        protected void onReaderActionChanged(ResultCode code, ActionState action, object parameters)
        {
            // The action is stored before listeners run, so a listener calling getAction sees the
            // new value.
            mAction = action;
            mListeners.generateReaderActionChanged(this, code, action, parameters);
        }

        protected void onReaderOperationModeChanged(OperationMode mode, object parameters)
        {
            mListeners.generateReaderOperationModeChanged(this, mode, parameters);
        }

        protected void onReaderBatteryState(int batteryState, object parameters)
        {
            mListeners.generateReaderBatteryStateEventArgs(this, batteryState, parameters);
        }

        protected void onReaderKeyEvent(byte keyCode, byte keyState)
        {
            mListeners.generateReaderKeyEvent(this, keyCode, keyState);
        }

        /// <summary>
        /// 리더의 연결설정
        /// </summary>
        public bool connect()
        {
            // Locking on this instance serialises connect, listen and disconnect against each
            // other.
            lock (this)
            {
                // Without a device object no protocol exists, so the call fails with
                // ResultCode.InvalidModule before the transport is touched.
                if (mDevice == null)
                {
                    mLastError = ResultCode.InvalidModule;

                    ATLog.e(TAG, "ERROR. connect() - Failed to invalid module object");

                    return false;
                }

                if (!mTransport.connect())
                {
                    mLastError = ResultCode.ConnectFail;
                    ATLog.e(TAG, "ERROR. connect() - Failed to connect device");
                    return false;
                }
                // The flag is cleared only after the transport reports success, so a failed
                // connect leaves an earlier disconnect guard in place.
                mIsDisconnecting = false;
                ATLog.i(TAG, ATLog.L1, "INFO. connect()");

                return true;
            }
        }

        /// <summary>
        /// 리더의 연결설정 (USB, Bluetooth)
        /// </summary>
        public void listen()
        {
            lock (this)
            {
                if (mDevice == null)
                {
                    mLastError = ResultCode.InvalidModule;

                    ATLog.e(TAG, "ERROR. listen() - Failed to invalid module object");

                    return;
                }

                mTransport.listen();
                ATLog.i(TAG, ATLog.L1, "INFO. listen()");
            }
        }

        /// <summary>
        /// 리더의 연결해제
        /// </summary>
        public void disconnect()
        {
            lock (this)
            {
                if (mDevice == null)
                {
                    mLastError = ResultCode.InvalidModule;
                    ATLog.e(TAG, "ERROR. disconnect() - Failed to invalid module object");

                    return;
                }

                // The guard makes repeated calls, such as those from checkError, send only one
                // disconnect to the transport until connect succeeds again.
                if (mIsDisconnecting)
                {
                    ATLog.i(TAG, ATLog.L1, "INFO. disconnect() - Already disconnect!!!");
                    return;
                }

                if (mTransport != null)
                {
                    // The flag is set only if a transport exists, so with a null transport every
                    // call passes the guard again.
                    mTransport.disconnect();
                    mIsDisconnecting = true;
                }

                ATLog.i(TAG, ATLog.L1, "INFO. disconnect()");
            }
        }
    }
}
