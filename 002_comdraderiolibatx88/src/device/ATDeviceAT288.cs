/*
 * Declares an empty public class with no fields, methods or behavior.
 */
namespace com.draderio.lib.atx88.device
{
    public class ATDeviceAT288
    {
        
    }
}
