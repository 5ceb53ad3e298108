/*
 * Callbacks a listener implements to hear about connection state, action results, operation mode,
 * battery state and key presses. ATEAReaderEventManager binds all five methods of a registered
 * listener and calls them on thread-pool threads, not on the thread that raised the event.
 */
using com.draderio.lib.module.barcode;
using com.draderio.lib.reader.events;
using com.draderio.lib.transport.ext;
using com.draderio.lib.transport.types;
using com.draderio.lib.types;
using com.draderio.lib.reader.types;
using com.draderio.lib.util.diagnotics;

namespace com.draderio.lib.reader.events
{
    public interface IATEAReaderEventListener
    {
        void onReaderStateChanged(ATEAReader reader, ConnectState state, object objs);
        void onReaderActionChanged(ATEAReader reader, ResultCode code, ActionState action, object objs);
        void onReaderOperationModeChanged(ATEAReader reader, OperationMode mode, object objs);
        void onReaderBatteryState(ATEAReader reader, int batteryState, object objs);
        void onKeyEvent(ATEAReader reader, byte keyCode, byte keyState);
    }
}
