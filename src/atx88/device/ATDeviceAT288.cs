/*
 * Declares an empty sealed device class with a do-nothing constructor.
 */
namespace com.draderio.lib.atx88.device
{
    public sealed class ATDeviceAT288
    {
        public ATDeviceAT288()
        {
        }
    }

}
