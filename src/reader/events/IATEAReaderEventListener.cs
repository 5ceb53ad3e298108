/*
 * Callback contract a reader uses to report connection state, action results, operation-mode
 * changes, battery state and key events, and each call passes the reader that raised it.
 */
namespace com.draderio.lib.reader.events
{
    using com.draderio.lib.transport.types;
    using com.draderio.lib.types;
    using com.draderio.lib.reader.types;

    public interface IATEAReaderEventListener
	{		
		void onReaderStateChanged(ATEAReader reader, ConnectState state , object objs);

		void onReaderActionChanged(ATEAReader reader, ResultCode code, ActionState action, object objs);

		void onReaderOperationModeChanged(ATEAReader reader, OperationMode mode, object objs);

        void onReaderBatteryState(ATEAReader reader, int batteryState, object objs);

        void onKeyEvent(ATEAReader reader, byte keyCode, byte keyState);
	}
}
