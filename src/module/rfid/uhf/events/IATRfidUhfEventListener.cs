/*
 * Callbacks for tag reads, access results and power gain changes; each one receives the ATRfidUhf
 * source and an extra parameters object.
 */
namespace com.draderio.lib.module.rfid.uhf.events
{
    public interface IATRfidUhfEventListener
    {
        void onRfidUhfReadTag(ATRfidUhf uhf, string tag, object parameters);

        void onRfidUhfAccessResult(ATRfidUhf uhf, com.draderio.lib.types.ResultCode code, com.draderio.lib.types.ActionState action, string epc, string data, object parameters);

        void onRfidUhfPowerGainChanged(ATRfidUhf uhf, int power, object parameters);
    }
}
