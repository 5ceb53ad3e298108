using System;


using com.draderio.lib.device;
using com.draderio.lib.diagnostics;
using com.draderio.lib.module;
using com.draderio.lib.module.rfid.uhf.events;
using com.draderio.lib.module.rfid.uhf.module;
using com.draderio.lib.module.rfid.uhf.module.atm;
using com.draderio.lib.module.rfid.uhf.parameters;
using com.draderio.lib.module.rfid.uhf.types;
using com.draderio.lib.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.module.rfid.uhf
{
    /// <summary>
    /// Base for a reader's UHF RFID module, with the ISO 18000-6B/6C tag operations and reader
    /// settings that concrete modules implement. Listeners are owned here, and the module is left
    /// null until a subclass supplies one.
    /// </summary>
    public abstract class ATRfidUhf
    {
        protected string TAG = typeof(ATRfidUhf).Name;
        protected static readonly int LEVEL = ATLog.L3;

        /// <summary>
        /// Key name used for the global band password; the value is passed around as a constant
        /// rather than read from storage in this class.
        /// </summary>
        protected readonly string GLOBAL_BAND_PWD = "GLOBAL_BAND_PASSWORD";

        protected ATModuleRfidUhf mModule = null;
        protected IReader mReader = null;
        protected ATRfidUhfEventManager mListeners = null;

        protected TxOnOffTime mTxOnOffTime = null;

        /// <summary>
        /// The module starts as null, so getType and PumpEvent stay harmless until initMoudle or a
        /// subclass assigns one.
        /// </summary>
        public ATRfidUhf(IReader reader)
        {
            mModule = null;
            mReader = reader;
            mListeners = new ATRfidUhfEventManager();
        }

        /// <summary>
        /// Releases only the listener manager; the module and reader are not touched here.
        /// </summary>
        public void destroy()
        {
            mListeners.destroy();
        }

        /// <summary>
        /// Returns the enum default while no module is attached, so callers cannot tell "no module"
        /// from a module reporting that type.
        /// </summary>
        public ModuleRfidUhfType getType()
        {
            if (mModule == null) return default(ModuleRfidUhfType);
            else return mModule.getType();
        }

        public void addListener(IATRfidUhfEventListener listener)
        {
            mListeners.addListener(listener);
        }

        public void removeListener(IATRfidUhfEventListener listener)
        {
            mListeners.removeListener(listener);
        }

        public void clearListener()
        {
            mListeners.clear();
        }

        /// <summary>
        /// Raw events that arrive before a module exists are dropped silently rather than queued.
        /// </summary>
        public void PumpEvent(int eventId, byte[] data)
        {
            if (mModule == null) return;
            mModule.PumpEvent(eventId, data);
        }

        /// <summary>
        /// Refreshes the FCC on/off limits from the module's current inventory and idle times, so
        /// the 400 ms budget in TxOnOffTime reflects current settings. The cast assumes mModule is
        /// an ATModuleRfidUhfATM, and it throws for any other module type. Nothing happens when no
        /// band timing object exists or the band is not FCC.
        /// </summary>
        protected void setFccOnOffTime()
        {
            if (mTxOnOffTime != null && mTxOnOffTime.isFCC())
            {
                mTxOnOffTime.setOnTimeFCC(((ATModuleRfidUhfATM)mModule).getInventoryTime());
                mTxOnOffTime.setOffTimeFCC(((ATModuleRfidUhfATM)mModule).getIdleTime());
            }
        }

        /// <summary>
        /// Subclass hook that creates and prepares the module; the result reports whether that
        /// succeeded.
        /// </summary>
        public abstract bool initMoudle();

        /* Common functions */

        public abstract ResultCode inventory6c();   // ISO18000-6C 인벤토리
        public abstract ResultCode inventory6b();   // ISO18000-6B 인벤토리
        public abstract ResultCode readMemory6c(BankType bank, int offset, int length, string password);    // ISO18000-6C 태그에서 지정한 정보 읽기
        public abstract ResultCode readMemory6b(int offset, int length, string password);    // ISO18000-6B 태그에서 지정한 정보 읽기
        public abstract ResultCode writeMemory6c(BankType bank, int offset, string data, string password);// ISO18000-6C 태그에 정보쓰기
        public abstract ResultCode writememory6b(int offet, string data, string password); // ISO18000-6B 태그에 정보쓰기
        public abstract ResultCode lock6c(Lock6cParam param, string password); // ISO18000-6C 태그에 Memory 잠그기/해제
        public abstract ResultCode permaLock6c(PermaLock6cParam param, string password); // ISO18000-6C 태그에 Memory 영구잠금/해제
        public abstract ResultCode lock6b(Lock6bParam param, string password); // ISO18000-6B 태그의 memory 잠그기
        public abstract ResultCode kill6c(string password);        // ISO18000-6C 태그의 Kill
        public abstract ResultCode stop();              // 이전 명령어를 중단

        // Common Handler
        public abstract string getVersion();                     // 모듈 SW 버전
        public abstract PowerRange getPowerRange();            // 동작 Power 범위
        public abstract int getPower();                         // 현재 Power 값
        public abstract void setPower(int power);               // 지정한 Power 값으로 Power 설정
        public abstract bool getContinuousMode();               // 현재 지속모드 여부
        public abstract void setContinuousMode(bool enabled);   // 지속모드 설정
        public abstract string getAccessPassword();                      // 접근암호
        public abstract void setAccessPassword(string password); // 접근암호 설정
        public abstract GlobalBandType getGlobalBand();         // GlobalBand 타입
        public abstract void setGlobalBand(GlobalBandType band, string password);     // GlobalBand 타입
        public abstract bool getReportRssi();                    // RSSI 출력 여부
        public abstract void setReportRssi(bool enabled);       // RSSI 출력 설정
        public abstract int getOperationTime();                  // Operation Time 값
        public abstract void setOperationTime(int time);         // Operation Time 값
        public abstract int getInventoryTime();                  // Inventory Time 값
        public abstract void setInventoryTime(int time);         // Inventory Time 값
        public abstract int getIdleTime();                       // Idle Time 값
        public abstract void setIdleTime(int time);         // Idle Time 값
        public abstract int getLimitTagCount();                  // Limit Tag Count 값
        public abstract void setLimitTagCount(int count);        // Limit Tag Count 값
        public abstract int getSameTagReportTime();             // 같은 태그 연속 인식시간
        public abstract void setSameTagReportTime(int time); // 같은 태그 연속 인식시간
        public abstract bool getReportMode();                    // 명령어 인식 보고 여부
        public abstract void setReportMode(bool enabled);   // 명령어 인식 보고 여부를 설정
        public abstract int getReadTidLength();                  // TID읽기시 Length
        public abstract void setReadTidLength(int length);       // TID읽기시 Length
        public abstract AlgorithmType getAlgorithmType();         // Q 알고리즘 타입
        public abstract void setAlgorithmType(AlgorithmType type);     // Q 알고리즘 타입
        public abstract int getStartQ();                         // Static Q 값
        public abstract void setStartQ(int value);   // Static Q 값
        public abstract int getMinQ();                           // Min Q 값
        public abstract void setMinQ(int value);     // Min Q 값
        public abstract int getMaxQ();                           // Max Q 값
        public abstract void setMaxQ(int value);     // Max Q 값
        public abstract FreqTableList getFreqTable();                 // Frequency Table 
        public abstract void setFreqTable(FreqTableList param);   // Frequency Table 
        public abstract SelectFlag getSelectFlag();               // Select Flag
        public abstract void setSelectFlag(SelectFlag flag);     // Select Flag
        public abstract SessionFlag getSessionFlag();             // Session Flag
        public abstract void setSessionFlag(SessionFlag flag);   // Session Flag
        public abstract SessionTarget getSessionTarget();           // Session Target
        public abstract void setSessionTarget(SessionTarget target); // Session Target
        public virtual void setSession(SessionTarget target, SessionFlag flag) { throw new ATException(ResultCode.NotSupported); } // Session Target and Flag

        /// <summary>
        /// The select mask accessors address one filter slot by index; the valid range comes from
        /// the implementation.
        /// </summary>
        public abstract bool getSelectMask6cEnabled(int index);         // ISO18000-6C Select 필터가 사용중인지 확인
        public abstract void setSelectMask6cEnabled(int index, bool enabled); // ISO18000-6C Select 필터 사용/해제
        public abstract Mask6cTarget getSelectMask6cTarget(int index);    // ISO18000-6C Select 필터 Target
        public abstract void setSelectMask6cTarget(int index, Mask6cTarget target); // ISO18000-6C Select 필터 Target
        public abstract Mask6cAction getSelectMask6cAction(int index);    // ISO18000-6C Select 필터 Action
        public abstract void setSelectMask6cAction(int index, Mask6cAction action); // ISO18000-6C Select 필터 Action
        public abstract BankType getSelectMask6cBank(int index);         // ISO18000-6C Select 필터 Bank
        public abstract void setSelectMask6cBank(int index, BankType bank); // ISO18000-6C Select 필터 Bank
        public abstract int getSelectMask6cOffset(int index);                  // ISO18000-6C Select 필터 Offset
        public abstract void setSelectMask6cOffset(int index, int offset); // ISO18000-6C Select 필터 Offset
        public abstract Mask6cPattern getSelectMask6cPattern(int index);         // ISO18000-6C Select 필터 Mask
        public abstract void setSelectMask6cPattern(int index, Mask6cPattern pattern); // ISO18000-6C Select 필터 Mask
        public abstract void setSelectMask6c(int index, SelectMask6cParam param); // ISO18000-6C Select 필터 Option
        public abstract SelectMask6cParam getSelectMask6c(int index); // ISO18000-6C Select 필터 Option

        public abstract int getEpcMaskCount();                     // ISO18000-6C EPC 필터 개수
        public abstract bool getEpcMaskMatchMode();                 // ISO18000-6C 다중 EPC 필터 적용 방식의 하나로, Match 상태를 확인
        public abstract void setEpcMaskMatchMode(bool enabled); // ISO18000-6C 다중 EPC 필터 적용 방식의 하나로, Match 상태를 설정
        public abstract void clearEpcMask();                      // ISO18000-6C EPC 필터 초기화
        public abstract void addEpcMask(EpcMaskParam param);  // ISO18000-6C EPC 필터 추가
        public abstract EpcMaskParam getEpcMask(int index);   // ISO18000-6C EPC 필터 획득

        /// <summary>
        /// Current link profile is a temporary change, while the default one is written to the
        /// stored settings, as the setter comments note.
        /// </summary>
        public abstract int getCurrentLinkProfile();               // ISO18000-6C Link Profile이 변경되었는지 확인
        public abstract void setCurrentLinkProfile(int index); // ISO18000-6C Link Profile을 임시 변경
        public abstract int getDefaultLinkProfile();               // ISO18000-6C Link Profile이 변경되었는지 확인
        public abstract void setDefaultLinkProfile(int index); // ISO18000-6C Link Profile을 설정에 기록
        public abstract int getCwDelay();                          // ISO18000-6C OFF 지연 시간을 확인
        public abstract void setCwDelay(int time);             // ISO18000-6C OFF 지연 시간을 설정

        /// <summary>
        /// Inventory tag type; only modules that have one override these, the others report
        /// NotSupported.
        /// </summary>
        public virtual int getDefaultInvTagtype() { throw new ATException(ResultCode.NotSupported); }
        public virtual void setInventoryTagtype(int index) { throw new ATException(ResultCode.NotSupported); }

        /// <summary>
        /// Transmit on/off time limits that depend on the regional band. Bands not listed as
        /// non-FCC are treated as FCC, including any added later.
        /// </summary>
        protected sealed class TxOnOffTime
        {
            private GlobalBandType mGlobalBand;
            private int nOnTimeFCC;
            private int nOffTimeFCC;

            public TxOnOffTime(GlobalBandType band)
            {
                mGlobalBand = band;
            }

            /// <summary>
            /// Ignored for non-FCC bands, so stored FCC times stay zero there.
            /// </summary>
            public void setOnTimeFCC(int value)
            {
                if (!isFCC()) return;
                nOnTimeFCC = value;
            }

            public void setOffTimeFCC(int value)
            {
                if (!isFCC()) return;
                nOffTimeFCC = value;
            }

            /// <summary>
            /// Under FCC, on time plus off time must fit in 400. For example, an off time of 100
            /// gives an on-time maximum of 300. Other bands allow up to 4000.
            /// </summary>
            public int onTimeMax()
            {
                if (isFCC()) return 400 - nOffTimeFCC;
                return 4000;
            }

            public int onTimeMin()
            {
                return 50;
            }

            /// <summary>
            /// Mirror of onTimeMax: with an on time of 250 under FCC, off time can be at most 150.
            /// </summary>
            public int offTimeMax()
            {
                if (isFCC()) return 400 - nOnTimeFCC;
                return 4000;
            }

            /// <summary>
            /// Japan bands need at least 50 and European-style bands at least 100; every other
            /// band, FCC included, has no minimum.
            /// </summary>
            public int offTimeMin()
            {
                switch (mGlobalBand)
                {
                    case GlobalBandType.Japan1W:
                    case GlobalBandType.Japan250mW:
                    case GlobalBandType.Japan125mW:
                        return 50;
                    case GlobalBandType.Europe:
                    case GlobalBandType.India:
                    case GlobalBandType.Morocco:
                    case GlobalBandType.Europe_B1:
                    case GlobalBandType.Europe_B2:
                    case GlobalBandType.Europe_B3:
                        return 100;
                    default:
                        return 0;
                }
            }

            public bool isFCC()
            {
                switch (mGlobalBand)
                {
                    case GlobalBandType.Europe:
                    case GlobalBandType.Japan1W:
                    case GlobalBandType.Japan250mW:
                    case GlobalBandType.India:
                    case GlobalBandType.Japan125mW:
                    case GlobalBandType.Morocco:
                    case GlobalBandType.Europe_B1:
                    case GlobalBandType.Europe_B2:
                    case GlobalBandType.Europe_B3:
                        return false;
                    default:
                        return true;
                }
            }
        }
    }
}
