/*
 * Gives PermalockState the same reflection-based helpers as LockState. These are a display name,
 * an action and a mask read from a LockStateDescriptionAttribute on each enum member, plus reverse
 * lookups by numeric code or by an action and mask pair. A missing attribute gives the member name
 * or zero, and a lookup that matches nothing returns NoChanged.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    static class PermalockStateExtension
    {
        /// <summary>
        /// valueOf searches only these two states, with NoChanged checked first.
        /// </summary>
        private static PermalockState[] mItems = new PermalockState[] { PermalockState.NoChanged, PermalockState.PermalLock };

        public static String getName(this PermalockState en)
        {
            // A numeric value with no named member formats as digits. No member is then found, and
            // those digits are returned as the name.
            MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                // Permalock members are described with the same attribute class declared alongside
                // LockState.
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(LockStateDescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                    return ((LockStateDescriptionAttribute)attrs[0]).Description;
            }

            return en.ToString();
        }

        public static int getAction(this PermalockState en)
        {
            Type type = en.GetType();
            int value = 0;

            MemberInfo[] memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                // Only an attribute placed directly on the member counts. A member without one
                // reports action 0.
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(LockStateDescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    value = ((LockStateDescriptionAttribute)attrs[0]).Action;
                    return value;
                }
            }

            return value;
        }

        public static int getMask(this PermalockState en)
        {
            Type type = en.GetType();
            int value = 0;

            MemberInfo[] memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(LockStateDescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    value = ((LockStateDescriptionAttribute)attrs[0]).Mask;
                    return value;
                }
            }

            return value;
        }

        /// <summary>
        /// Matches on the enum's underlying integer. Any code equal to neither searched state gives
        /// NoChanged.
        /// </summary>
        public static PermalockState valueOf(int code)
        {
            foreach (PermalockState item in mItems)
            {
                if ((int)item == code)
                {
                    return item;
                }
            }

            return PermalockState.NoChanged;
        }

        /// <summary>
        /// If a pair equals the values of both states, NoChanged is returned because it is checked
        /// first. If the pair equals neither, NoChanged is also returned.
        /// </summary>
        public static PermalockState valueOf(int action, int mask)
        {
            foreach (PermalockState item in mItems)
            {
                if ((item.getAction() == action) && (item.getMask() == mask))
                {
                    return item;
                }
            }

            return PermalockState.NoChanged;
        }

    }
}
