/*
 * Defines an attribute that gives enum members a display description plus two integers, an action
 * and a mask. LockState extension methods read that attribute back through reflection. getName,
 * getAction and getMask find the enum member by its name, falling back to the member name or to
 * zero when the attribute is absent. The valueOf overloads map a numeric code, or an action and
 * mask pair, back to one of three listed states, and return NoChanged when none match.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace com.draderio.lib.module.rfid.uhf.parameters
{
    public class LockStateDescriptionAttribute : DescriptionAttribute
    {
        public int Action { get; private set; }
        public int Mask { get; private set; }

        /// <summary>
        /// With this constructor, Action and Mask stay 0.
        /// </summary>
        public LockStateDescriptionAttribute(String description)
            : base(description)
        {
        }

        public LockStateDescriptionAttribute(String description, int action, int mask)
            : base(description)
        {
            this.Action = action;
            this.Mask = mask;
        }
    }

    static class LockStateExtension
    {
        /// <summary>
        /// valueOf searches only these three states, in this order, so the first match wins.
        /// </summary>
        private static LockState[] mItems = new LockState[] { LockState.NoChanged, LockState.Unlock, LockState.Lock };

        public static String getName(this LockState en)
        {
            // An unnamed numeric value formats as digits, so no member is found and those digits
            // are returned.
            MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                // Passing false for inherit means only an attribute placed directly on this member
                // counts. If several are present, the first is used.
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(LockStateDescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                    return ((LockStateDescriptionAttribute)attrs[0]).Description;
            }

            return en.ToString();
        }

        /// <summary>
        /// Returns 0 both when the attribute's Action is 0 and when the member has no attribute, so
        /// the two cases cannot be told apart.
        /// </summary>
        public static int getAction(this LockState en)
        {
            Type type = en.GetType();
            int value = 0;

            MemberInfo[] memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(LockStateDescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    value = ((LockStateDescriptionAttribute)attrs[0]).Action;
                    return value;
                }
            }

            return value;
        }

        public static int getMask(this LockState en)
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

        public static LockState valueOf(int code)
        {
            foreach (LockState item in mItems)
            {
                if ((int)item == code)
                {
                    return item;
                }
            }

            return LockState.NoChanged;
        }

        /// <summary>
        /// Each candidate costs two reflection lookups. A pair that matches no candidate returns
        /// NoChanged.
        /// </summary>
        public static LockState valueOf(int action, int mask)
        {
            foreach (LockState item in mItems)
            {
                if ((item.getAction() == action) && (item.getMask() == mask))
                {
                    return item;
                }
            }

            return LockState.NoChanged;
        }

    }
}
