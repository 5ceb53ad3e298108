/*
 * Translates a requested ActionType into the ActionState used to track what the device is doing.
 * The mapping is a fixed switch that keeps no state. Any type it does not list falls back to Stop
 * after logging an error.
 */
using com.draderio.lib.util.diagnotics;
using com.draderio.lib.types;

namespace com.draderio.lib.util
{
    public sealed class ActionUtil
    {
        private static readonly string TAG = typeof(ActionUtil).Name;

        /// <summary>
        /// Get the ActionState matched with ActionType
        /// </summary>
        public static ActionState getAction(ActionType type)
        {
            // default(ActionState) is Stop, the zero member, though every branch below assigns the
            // result explicitly.
            ActionState result = default(ActionState);

            switch (type)
            {
                case ActionType.InventoryAndDecode:
                    result = ActionState.InventoryAndDecode;
                    break;
                // The plain inventory, read and write types map to the 6c states; the 6b states
                // are never produced here.
                case ActionType.Inventory:
                    result = ActionState.Inventory6c;
                    break;
                case ActionType.ReadMemory:
                    result = ActionState.ReadMemory6c;
                    break;
                case ActionType.WriteMemory:
                    result = ActionState.WriteMemory6c;
                    break;
                case ActionType.Lock:
                    result = ActionState.Lock;
                    break;
                case ActionType.PermaLock:
                    result = ActionState.PermaLock;
                    break;
                case ActionType.Kill:
                    result = ActionState.Kill;
                    break;
                case ActionType.StartDecode:
                    result = ActionState.Decoding;
                    break;
                case ActionType.Stop:
                    result = ActionState.Stop;
                    break;
                case ActionType.BlockWrite:
                    result = ActionState.BlockWrite;
                    break;
                case ActionType.BlockErase:
                    result = ActionState.BlockErase;
                    break;
                // Stored-tag actions map to the Data-named states, so LoadStoredTag (76) becomes
                // LoadStoredData (0x020001).
                case ActionType.LoadStoredTag:
                    result = ActionState.LoadStoredData;
                    break;
                case ActionType.SaveStoredTag:
                    result = ActionState.SaveStoredData;
                    break;
                case ActionType.RemoveAllStoredTag:
                    result = ActionState.RemoveAllStoredData;
                    break;
                case ActionType.DefaultParameter:
                    result = ActionState.DefaultParameter;
                    break;
                // SoftReset, HardReset, SaveParameter, the three bypass-mode types and any
                // undefined numeric value all end here and report Stop.
                default:
                    ATLog.e(TAG, "ERROR. getAction({0}) - Failed to unknown action type", new object[] { type });
                    result = ActionState.Stop;
                    break;
            }
            return result;
        }
    }
}
