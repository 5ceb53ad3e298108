/*
 * Callback signature that receives a changed power value as a plain integer.
 */
namespace com.draderio.lib.extension
{
    public delegate void RfidUhfPowerGainChangeHandler(int power);
}
