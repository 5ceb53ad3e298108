/*
 * Reflection helpers over enum members: an integer code, the DescriptionAttribute text, the
 * ExtraInfo text of ExtraDescriptionAttribute, and an int-to-enum conversion that returns null
 * instead of throwing.
 */
namespace com.draderio.lib.types
{
    using System;
    using System.ComponentModel;

    public static class EnumExtension
    {
        /// <summary>
        /// Convert.ToInt32 on an int-based enum gives its value, so ActionType.Lock gives 0x6c.
        /// </summary>
        public static int getCode(this Enum en)
        {
            return Convert.ToInt32(en);
        }

        /// <summary>
        /// Falls back to the member name when there is no attribute or ExtraInfo is empty; the
        /// shown enums all use the one-argument constructor, so ActionType.Lock returns Lock.
        /// </summary>
        public static string getExtraInfo(this Enum en)
        {
            Type type = en.GetType();
            string extraInfo = string.Empty;
            System.Reflection.MemberInfo[] member = type.GetMember(en.ToString());
            if ((member != null) && (member.Length > 0))
            {
                object[] customAttributes = member[0].GetCustomAttributes(typeof(ExtraDescriptionAttribute), false);
                if ((customAttributes != null) && (customAttributes.Length > 0))
                {
                    extraInfo = ((ExtraDescriptionAttribute)customAttributes[0]).ExtraInfo;
                    if (string.IsNullOrEmpty(extraInfo))
                    {
                        return en.ToString();
                    }
                    return extraInfo;
                }
            }
            return en.ToString();
        }

        /// <summary>
        /// The attribute search also matches subclasses, so ActionType.Lock returns Lock Tag, while
        /// a value that no member names returns its number as text.
        /// </summary>
        public static string toString(this Enum en)
        {
            System.Reflection.MemberInfo[] member = en.GetType().GetMember(en.ToString());
            if ((member != null) && (member.Length > 0))
            {
                object[] customAttributes = member[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if ((customAttributes != null) && (customAttributes.Length > 0))
                {
                    return ((DescriptionAttribute)customAttributes[0]).Description;
                }
            }
            return en.ToString();
        }

        /// <summary>
        /// Undefined numbers convert without error; only a failure, such as a type that is not an
        /// enum, is swallowed and gives null.
        /// </summary>
        public static Enum valueOf(Type type, int code)
        {
            Enum value = null;
            try
            {
                value = (Enum)Enum.ToObject(type, code);
            }
            catch (Exception)
            {
            }
            return value;
        }
    }
}
