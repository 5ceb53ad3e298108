/*
 * Lists the three choices for one tag area in a lock command and ties an action code and a mask
 * code to each through LockStateDescriptionAttribute. The extension methods read those codes and
 * the display name back by reflection, and the valueOf methods map numbers back to a state.
 * Lock6cParam packs the action and mask codes of its five areas into its command fields.
 */
using System;
using System.ComponentModel;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public enum LockState
    {
        [LockStateDescription("No changed", 0, 0)]
        NoChanged = 0,

        /// <summary>
        /// Unlock and Lock share mask 3 and differ only in action, so a state is found from its
        /// codes only by checking both numbers.
        /// </summary>
        [LockStateDescription("Unlock", 2, 3)]
        Unlock,

        [LockStateDescription("Lock", 3, 3)]
        Lock
    }

    internal static class LockStateExtension
    {
        /// <summary>
        /// Sets the search order for both valueOf methods; a member not listed here is never
        /// returned by them.
        /// </summary>
        private static LockState[] mItems = {
			LockState.NoChanged,
			LockState.Unlock,
			LockState.Lock,
		};

        /// <summary>
        /// GetMember looks the member up by its name; a value with no named member, such as
        /// (LockState)7, prints as "7", so no attribute is found and "7" is returned.
        /// </summary>
        public static string getName(this LockState en)
        {
            Type type = en.GetType();
            Array myEnumValues = type.GetMember(en.ToString());

            if (myEnumValues != null && myEnumValues.Length > 0)
            {
                object[] attributes = (myEnumValues as System.Reflection.MemberInfo[])[0].GetCustomAttributes(typeof(LockStateDescriptionAttribute), false);

                if (attributes != null && attributes.Length > 0)
                    return (attributes[0] as LockStateDescriptionAttribute).Description;
            }

            return en.ToString();
        }

        /// <summary>
        /// Gives 0 when no attribute is found, the same code NoChanged carries.
        /// </summary>
        public static int getAction(this LockState en)
        {
            Type type = en.GetType();

            int result = 0;
            
            Array myEnumValues = type.GetMember(en.ToString());

            if (myEnumValues != null && myEnumValues.Length > 0)
            {
                object[] attributes = (myEnumValues as System.Reflection.MemberInfo[])[0].GetCustomAttributes(typeof(LockStateDescriptionAttribute), false);

                if (attributes != null && attributes.Length > 0)
                {
                    result = (attributes[0] as LockStateDescriptionAttribute).Action;
                    return result;
                }
            }

            return result;
        }

        public static int getMask(this LockState en)
        {
            Type type = en.GetType();

            int result = 0;

            Array myEnumValues = type.GetMember(en.ToString());

            if (myEnumValues != null && myEnumValues.Length > 0)
            {
                object[] attributes = (myEnumValues as System.Reflection.MemberInfo[])[0].GetCustomAttributes(typeof(LockStateDescriptionAttribute), false);

                if (attributes != null && attributes.Length > 0)
                {
                    result = (attributes[0] as LockStateDescriptionAttribute).Mask;
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches the enum's integer value, so 0, 1 and 2 give NoChanged, Unlock and Lock; any
        /// other code gives NoChanged instead of throwing.
        /// </summary>
        public static LockState valueOf(int code)
        {
            foreach (LockState value in mItems)
            {
                if ((int)value == code) return value;
            }

            return LockState.NoChanged;
        }

        /// <summary>
        /// Example: action 2 with mask 3 gives Unlock; action 3 with mask 0 matches no member and
        /// falls back to NoChanged.
        /// </summary>
        public static LockState valueOf(int action, int mask)
        {
            foreach(LockState lockState in mItems) {
                if(lockState.getAction() == action && lockState.getMask() == mask) {
                    return lockState;
                }
            }

            return LockState.NoChanged;
        }
    }

    /// <summary>
    /// Extends DescriptionAttribute, so Description holds the display name; the one-argument
    /// constructor leaves Action and Mask at 0.
    /// </summary>
    public sealed class LockStateDescriptionAttribute : DescriptionAttribute
    {
        public int Action { get; private set; }
        public int Mask { get; private set; }

        public LockStateDescriptionAttribute(string description)
            :base(description) {}

        public LockStateDescriptionAttribute(string description, int action, int mask)
            : base(description)
        {
            Action = action;
            Mask = mask;
        }
    }
}
