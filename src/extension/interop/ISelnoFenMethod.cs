/*
 * Declares the main interface COM clients call to drive a reader: opening and closing a
 * connection, system settings, UHF RFID configuration and tag operations, and barcode decoding.
 * Every setter and most actions return a ResultCode, while getters return their value directly.
 * Parameter objects are typed as the concrete interop classes of this namespace, such as
 * SelectMask6cParam or SymbolStateList, so callers must create those classes and not just any
 * object that implements the matching interface. With no InterfaceType attribute the interface is
 * dual, so it can be called through its vtable or through IDispatch by DispId.
 */
using System.Runtime.InteropServices;

using com.draderio.lib.extension.interop.types;

namespace com.draderio.lib.extension.interop
{
    [Guid("65E7864D-7BB2-4A9E-B02A-F8B27725B548")]
    [ComVisible(true)]
    public interface ISelnoFenMethod
    {
        #region ISelnoFen Libraray

        /// <summary>
        /// Open takes the reader type, the connection type and a port name, and reports its outcome
        /// as a ResultCode.
        /// </summary>
        [DispId(0x00000001)]
        types.ResultCode Open(types.ReaderType readerType, types.ConnectType connectType, string portName);

        /// <summary>
        /// Close and Dispose both return void, so neither can report a failure to the caller.
        /// </summary>
        [DispId(0x00000002)]
        void Close();

        [DispId(0x00000003)]
        void Dispose();

        [DispId(0x00000004)]
        types.ReaderType GetReaderType();

        [DispId(0x00000005)]
        string GetReaderName();

        [DispId(0x00000006)]
        string GetAddress();

        [DispId(0x00000007)]
        types.ConnectionState GetConnectionState();

        #endregion ISelnoFen Libraray

        #region ISelnoFen System

        [DispId(0x00000008)]
        string GetSystemVersion();

        [DispId(0x00000009)]
        types.ActionState GetAction();

        [DispId(0x0000000A)]
        types.ResultCode Reset();

        [DispId(0x0000000B)]
        types.ResultCode Default();

        [DispId(0x0000000C)]
        types.ResultCode LoadStoredData();

        [DispId(0x0000000D)]
        types.ResultCode RemoveAllStoredData();

        [DispId(0x0000000E)]
        types.TriggerMode GetTriggerMode();

        [DispId(0x0000000F)]
        types.ResultCode SetTriggerMode(types.TriggerMode mode);

        [DispId(0x00000010)]
        bool GetEnableActionKey();

        [DispId(0x00000011)]
        types.ResultCode SetEnableActionKey(bool enable);

        [DispId(0x00000012)]
        int GetAutoOffTime();

        [DispId(0x00000013)]
        types.ResultCode SetAutoOffTime(int time);

        [DispId(0x00000014)]
        string GetTime();

        /// <summary>
        /// Time is passed as a string in both directions, and this interface does not fix its
        /// format.
        /// </summary>
        [DispId(0x00000015)]
        types.ResultCode SetTime(string time);

        [DispId(0x00000016)]
        string GetSerialNumber();

        [DispId(0x00000017)]
        int GetCountOfStoreData();

        [DispId(0x00000018)]
        bool GetEnableStoredMode();

        [DispId(0x00000019)]
        types.ResultCode SetEnableStoredMode(bool enable);

        [DispId(0x0000001A)]
        types.NotifyTimeType GetButtonNotifyTime();

        [DispId(0x0000001B)]
        types.ResultCode SetButtonNotifyTime(types.NotifyTimeType notifyTimeType);

        /// <summary>
        /// Button and alert notifications are read and written as whole NotifyMethod objects.
        /// </summary>
        [DispId(0x0000001C)]
        NotifyMethod GetButtonNotify();

        [DispId(0x0000001D)]
        types.ResultCode SetButtonNotify(NotifyMethod notify);

        [DispId(0x0000001E)]
        NotifyMethod GetAlertNotify();

        [DispId(0x0000001F)]
        types.ResultCode SetAlertNotify(NotifyMethod notify);

        /// <summary>
        /// These three report, as booleans, whether the UHF RFID, HF RFID and barcode features are
        /// available.
        /// </summary>
        [DispId(0x00000020)]
        bool IsAvailableRfidUhf();

        [DispId(0x00000021)]
        bool IsAvailableRfidHf();

        [DispId(0x00000022)]
        bool IsAvailableBarcode();

        #endregion ISelnoFen System

        #region ISelnoFen UHF RFID

        /// <summary>
        /// UHF ids start a new range, and they are not contiguous here, so any new member needs an
        /// id checked against every id already in use.
        /// </summary>
        [DispId(0x00001001)]
        string GetRfidUhfVersion();

        [DispId(0x00001002)]
        int GetPower();

        [DispId(0x00001003)]
        types.ResultCode SetPower(int power);

        [DispId(0x00001004)]
        bool GetEnableContinuousMode();

        [DispId(0x00001005)]
        types.ResultCode SetEnableContinuousMode(bool enable);

        [DispId(0x00001008)]
        types.GlobalBandType GetGlobalBandType();

        [DispId(0x00001009)]
        bool GetEnableReportRssi();

        [DispId(0x0000100A)]
        types.ResultCode SetEnableReportRssi(bool enable);

        [DispId(0x0000100B)]
        int GetOperationTime();

        [DispId(0x0000100C)]
        types.ResultCode SetOperationTime(int time);

        [DispId(0x0000100D)]
        int GetInventoryTime();

        [DispId(0x0000100E)]
        types.ResultCode SetInventoryTime(int time);

        [DispId(0x0000100F)]
        int GetIdleTime();

        [DispId(0x00001010)]
        types.ResultCode SetIdleTime(int time);

        [DispId(0x00001011)]
        bool GetEnableFilterMode();

        [DispId(0x00001012)]
        types.ResultCode SetEnableFilterMode(bool enable);

        [DispId(0x00001013)]
        types.AlgorithmType GetAlgorithmType();

        [DispId(0x00001014)]
        types.ResultCode SetAlgorithmType(types.AlgorithmType type);

        [DispId(0x00001015)]
        int GetStartQ();

        [DispId(0x00001016)]
        types.ResultCode SetStartQ(int q);

        [DispId(0x00001017)]
        int GetMinQ();

        [DispId(0x00001018)]
        types.ResultCode SetMinQ(int q);

        [DispId(0x00001019)]
        int GetMaxQ();

        [DispId(0x0000101A)]
        types.ResultCode SetMaxQ(int q);

        /// <summary>
        /// Power range and global band type have getters only; this interface has no setter for
        /// them.
        /// </summary>
        [DispId(0x0000101B)]
        PowerRange GetPowerRange();

        [DispId(0x0000101C)]
        types.QuerySL GetQuerySL();

        [DispId(0x0000101D)]
        types.ResultCode SetQuerySL(types.QuerySL querySL);

        [DispId(0x0000101E)]
        types.QueryTarget GetQueryTarget();

        [DispId(0x0000101F)]
        types.ResultCode SetQueryTarget(types.QueryTarget queryTarget);

        [DispId(0x00001020)]
        types.QuerySession GetQuerySession();

        [DispId(0x00001021)]
        types.ResultCode SetQuerySession(types.QuerySession querySession);

        /// <summary>
        /// Each select mask member takes an index that chooses one mask entry. Fields can be set
        /// one at a time, or SetSelectMask6c and GetSelectMask6c move a whole entry as a
        /// SelectMask6cParam.
        /// </summary>
        [DispId(0x00001022)]
        bool GetSelectMask6cEnabled(int index);

        [DispId(0x00001023)]
        types.ResultCode SetSelectMask6cEnabled(int index, bool enabled);

        [DispId(0x00001024)]
        types.Mask6cTarget GetSelectMask6cTarget(int index);

        [DispId(0x00001025)]
        types.ResultCode SetSelectMask6cTarget(int index, types.Mask6cTarget target);

        [DispId(0x00001026)]
        types.Mask6cAction GetSelectMask6cAction(int index);

        [DispId(0x00001027)]
        types.ResultCode SetSelectMask6cAction(int index, types.Mask6cAction action);

        [DispId(0x00001028)]
        types.BankType GetSelectMask6cBank(int index);

        [DispId(0x00001029)]
        types.ResultCode SetSelectMask6cBank(int index, types.BankType bank);

        [DispId(0x0000102A)]
        int GetSelectMask6cOffset(int index);

        [DispId(0x0000102B)]
        types.ResultCode SetSelectMask6cOffset(int index, int offset);

        [DispId(0x0000102C)]
        Mask6cPattern GetSelectMask6cPattern(int index);

        [DispId(0x0000102D)]
        types.ResultCode SetSelectMask6cPattern(int index, Mask6cPattern pattern);

        [DispId(0x0000102E)]
        types.ResultCode SetSelectMask6c(int index, SelectMask6cParam param);

        [DispId(0x0000102F)]
        SelectMask6cParam GetSelectMask6c(int index);

        [DispId(0x00001030)]
        int GetCurrentLinkProfile();

        [DispId(0x00001031)]
        types.ResultCode SetCurrentLinkProfile(int linkProfile);

        [DispId(0x00001032)]
        int GetDefaultLinkProfile();

        [DispId(0x00001033)]
        types.ResultCode SetDefaultLinkProfile(int linkProfile);

        [DispId(0x00001034)]
        int GetCWDelay();

        [DispId(0x00001035)]
        types.ResultCode SetCWDelay(int delay);

        [DispId(0x00001036)]
        types.ResultCode StopUhfOperation();

        /// <summary>
        /// Inventory returns only a ResultCode, so tag data has to arrive by another path;
        /// ISelnoFenEvent declares OnRfidUhfInventory with EPC, RSSI, phase and frequency.
        /// </summary>
        [DispId(0x00001037)]
        types.ResultCode Inventory6C();

        [DispId(0x00001038)]
        types.ResultCode Inventory6B();

        /// <summary>
        /// 6C reads address memory by bank, word pointer and word count, while the 6B variant uses
        /// an offset and a length; both take the password as a string.
        /// </summary>
        [DispId(0x00001039)]
        types.ResultCode ReadMemory6C(types.BankType bank, int wordPtr, int wordCount, string password);

        [DispId(0x0000103A)]
        types.ResultCode ReadMemory6B(int offset, int length, string password);

        [DispId(0x0000103B)]
        types.ResultCode WriteMemory6C(types.BankType bank, int wordPtr, string data, string password);

        [DispId(0x0000103C)]
        types.ResultCode WriteMemory6B(int offset, string data, string password);

        /// <summary>
        /// Lock6C and Permalock6C take different parameter classes, so lock settings cannot be
        /// passed to the permalock call by mistake, while Lock6B and Kill6C need only a password.
        /// </summary>
        [DispId(0x0000103D)]
        types.ResultCode Lock6C(Lock6cParam param, string password);

        [DispId(0x0000103E)]
        types.ResultCode Permalock6C(PermaLock6cParam param, string password);

        [DispId(0x0000103F)]
        types.ResultCode Lock6B(string password);

        [DispId(0x00001040)]
        types.ResultCode Kill6C(string password);

        #endregion ISelnoFen UHF RFID

        #region ISelnoFen Barcode

        [DispId(0x00002001)]
        string GetBarcodeVersion();

        /// <summary>
        /// StartDecode and StopDecode return only a ResultCode, and ISelnoFenEvent declares
        /// OnBarcodeDecodeData with the barcode type, id and data.
        /// </summary>
        [DispId(0x00002002)]
        types.ResultCode StartDecode();

        [DispId(0x00002003)]
        types.ResultCode StopDecode();

        [DispId(0x00002004)]
        types.ResultCode DefaultSymbols();

        [DispId(0x00002005)]
        types.ResultCode EnableAllSymbols(bool enable);

        /// <summary>
        /// Symbol states move as a whole SymbolStateList in both directions, while EnableAllSymbols
        /// takes a single flag.
        /// </summary>
        [DispId(0x00002006)]
        SymbolStateList GetSymbolState();

        [DispId(0x00002007)]
        types.ResultCode SetSymbolState(SymbolStateList list);

        #endregion ISelnoFen Barcode
    }
}
