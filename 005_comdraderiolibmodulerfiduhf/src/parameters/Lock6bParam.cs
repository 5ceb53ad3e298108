/*
 * Declares a parameter class that holds no state and has only a parameterless constructor.
 */
namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class Lock6bParam
    {
        public Lock6bParam()
        {
        }
    }
}
