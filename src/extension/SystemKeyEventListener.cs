/*
 * Callback signature receiving a key code and a key state, each one raw byte.
 */
namespace com.draderio.lib.extension
{
    public delegate void SystemKeyEventHandler(byte keyCode, byte keyState);
}
