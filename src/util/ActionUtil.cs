/*
 * Translates a requested ActionType into the ActionState that a reader reports while running it.
 * Tag actions map to their 6c states, StartDecode maps to Decoding, and the stored-data and
 * default-parameter actions map to their 0x2xxxx states.
 */
namespace com.draderio.lib.util
{
    using com.draderio.lib.types;
    using com.draderio.lib.util.diagnotics;

    public class ActionUtil
    {
        private static readonly string TAG = typeof(ActionUtil).Name;

        /// <summary>
        /// No ActionType maps to a 6b state, so Inventory always yields Inventory6c.
        /// </summary>
        public static ActionState getAction(ActionType type)
        {
            switch (type)
            {
                case ActionType.InventoryAndDecode:
                    return ActionState.InventoryAndDecode;

                case ActionType.Inventory:
                    return ActionState.Inventory6c;

                case ActionType.ReadMemory:
                    return ActionState.ReadMemory6c;

                case ActionType.WriteMemory:
                    return ActionState.WriteMemory6c;

                case ActionType.Lock:
                    return ActionState.Lock;

                case ActionType.PermaLock:
                    return ActionState.PermaLock;

                case ActionType.Kill:
                    return ActionState.Kill;

                case ActionType.StartDecode:
                    return ActionState.Decoding;

                case ActionType.Stop:
                    return ActionState.Stop;

                case ActionType.BlockWrite:
                    return ActionState.BlockWrite;

                case ActionType.BlockErase:
                    return ActionState.BlockErase;

                case ActionType.LoadStoredTag:
                    return ActionState.LoadStoredData;

                case ActionType.SaveStoredTag:
                    return ActionState.SaveStoredData;

                case ActionType.RemoveAllStoredTag:
                    return ActionState.RemoveAllStoredData;

                case ActionType.DefaultParameter:
                    return ActionState.DefaultParameter;
            }
            // Reached for NONE, SaveParameter and the reset and bypass types: the error is logged
            // and Stop is returned, so a caller gets the same result as for ActionType.Stop.
            ATLog.e(TAG, "ERROR. getAction({0}) - Failed to unknown action type", new object[] { type });
            return ActionState.Stop;
        }
    }
}
