/*
 * Carries no settings; it is an empty argument for ATRfidUhf.lock6b.
 */
namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public sealed class Lock6bParam
    {
        public Lock6bParam() { }
    }
}
