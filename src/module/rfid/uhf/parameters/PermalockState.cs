/*
 * Lists the two choices for one tag area in a permanent lock command and ties action and mask
 * codes to each through LockStateDescriptionAttribute, the attribute LockState also uses.
 * Extension methods read the codes and display name back by reflection, and the valueOf methods
 * map numbers back to a state. PermaLock6cParam packs these codes for its five areas.
 */
using System;
using System.ComponentModel;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public enum PermalockState
    {
        [LockStateDescription("No changed", 0, 0)]
        NoChanged = 0,

        /// <summary>
        /// Action 3 and mask 3 are the same codes LockState.Lock carries.
        /// </summary>
        [LockStateDescription("Permalock", 3, 3)]
        PermalLock
    }

    internal static class PermalockStateExtension
    {
        /// <summary>
        /// Sets the search order for both valueOf methods; a member not listed here is never
        /// returned by them.
        /// </summary>
        private static PermalockState[] mItems = {
			PermalockState.NoChanged,
			PermalockState.PermalLock,
		};

        /// <summary>
        /// GetMember looks the member up by its name; a value with no named member, such as
        /// (PermalockState)5, prints as "5", so no attribute is found and "5" is returned.
        /// </summary>
        public static string getName(this PermalockState en)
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
        public static int getAction(this PermalockState en)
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

        public static int getMask(this PermalockState en)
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
        /// Matches the enum's integer value, so 0 gives NoChanged and 1 gives PermalLock; any other
        /// code gives NoChanged instead of throwing.
        /// </summary>
        public static PermalockState valueOf(int code)
        {
            foreach (PermalockState value in mItems)
            {
                if ((int)value == code) return value;
            }

            return PermalockState.NoChanged;
        }

        /// <summary>
        /// Example: action 3 with mask 3 gives PermalLock, while LockState.Unlock's codes, action 2
        /// with mask 3, match nothing and fall back to NoChanged.
        /// </summary>
        public static PermalockState valueOf(int action, int mask)
        {
            foreach(PermalockState permalockState in mItems) {
                if(permalockState.getAction() == action && permalockState.getMask() == mask) {
                    return permalockState;
                }
            }

            return PermalockState.NoChanged;
        }
    }
}
