/*
 * Holds the outcome of one awaited response: result code, action state, tag fields (EPC, RSSI,
 * phase, frequency), data and barcode type. Outside code only reads the properties, while code in
 * the same assembly fills them one at a time through the internal setters. ResetResult clears
 * every field back to a cleared value. The two public constructors each build a tag result or a
 * barcode result in one step, leaving the other group's fields at their defaults.
 */
using System;
using com.draderio.lib.module.barcode.types;
using com.draderio.lib.types;

namespace com.draderio.lib.extension
{
    public class WaitResponseResult
    {
        /// <summary>
        /// Writes all eight properties, so no value from a previous result survives into the next
        /// one.
        /// </summary>
        internal void ResetResult()
        {
            ResultCode = ResultCode.Undefined;
            ActionState = ActionState.UnDefined;
            EPC = string.Empty;
            Data = string.Empty;
            RSSI = 0.0f;
            Phase = 0.0f;
            Frequency = 0.0f;
            BarcodeType = BarcodeType.NoRead;
        }

        /// <summary>
        /// Each internal setter writes exactly one property, letting assembly code fill a result
        /// field by field while outside callers stay read-only.
        /// </summary>
        internal void SetResultCode(ResultCode value)
        {
            ResultCode = value;
        }

        internal void SetActionState(ActionState value)
        {
            ActionState = value;
        }

        internal void SetEPC(string value)
        {
            EPC = value;
        }

        internal void SetData(string value)
        {
            Data = value;
        }

        internal void SetRSSI(float value)
        {
            RSSI = value;
        }

        internal void SetPhase(float value)
        {
            Phase = value;
        }

        internal void SetFrequency(float value)
        {
            Frequency = value;
        }

        internal void SetBarcodeType(BarcodeType value)
        {
            BarcodeType = value;
        }

        /// <summary>
        /// Only EPC, Data and BarcodeType have initializers; the remaining properties start at
        /// their type defaults.
        /// </summary>
        public ResultCode ResultCode { get; private set; }
        public ActionState ActionState { get; private set; }
        public string EPC { get; private set; } = string.Empty;
        public string Data { get; private set; } = string.Empty;
        public float RSSI { get; private set; }
        public float Phase { get; private set; }
        public float Frequency { get; private set; }
        public BarcodeType BarcodeType { get; private set; } = BarcodeType.NoRead;

        public WaitResponseResult()
        {

        }

        /// <summary>
        /// Tag-result form: BarcodeType is not assigned here, so it keeps its NoRead initializer.
        /// </summary>
        public WaitResponseResult(ResultCode resultCode, ActionState actionState, string epc, string data, float rssi, float phase, float frequency)
        {
            ResultCode = resultCode;
            ActionState = actionState;
            EPC = epc;
            Data = data;
            RSSI = rssi;
            Phase = phase;
            Frequency = frequency;
        }

        /// <summary>
        /// Barcode-result form: EPC stays empty and RSSI, phase and frequency stay zero.
        /// </summary>
        public WaitResponseResult(ResultCode resultCode, ActionState actionState, string data, BarcodeType barcodeType)
        {
            ResultCode = resultCode;
            ActionState = actionState;
            Data = data;
            BarcodeType = barcodeType;
        }

        /// <summary>
        /// Leaves out EPC, the signal values and the barcode type, so two results that differ only
        /// in those fields print identically.
        /// </summary>
        public override string ToString()
        {
            return $"Action:{ActionState}, Result:{ResultCode}, Data:{Data}";
        }
    }
}
