/*
 * Callback signature receiving a battery state as a raw integer, unchecked here.
 */
namespace com.draderio.lib.extension
{
    public delegate void SystemBatteryStateHandler(int state);
}
