/*
 * Reflection helpers for enums: readable text from description attributes, conversion from an int,
 * and the numeric code of a value.
 */
using System;
using com.draderio.lib.util.diagnotics;
using System.Reflection;
using System.ComponentModel;

namespace com.draderio.lib.types
{
    public static class EnumExtension
    {
        /// <summary>
        /// ExtraDescriptionAttribute derives from DescriptionAttribute, so for the shown enums this
        /// returns the attribute text; ResultCode.MemoryOverrun gives "Memory Overrun". An unnamed
        /// value such as 0x1234 finds no member and returns its number as text.
        /// </summary>
        public static string toString(this Enum en)
        {
            MemberInfo[] memInfo = (en.GetType()).GetMember(en.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            return en.ToString();
        }

        /// <summary>
        /// get ExtraInfo attribute string
        /// </summary>
        /// <param name="en">enum</param>
        public static string getExtraInfo(this Enum en)
        {
            Type type = en.GetType();
            string result = string.Empty;

            // 리플렉션을 이용해 상수 값의 특정 속성 가져오기
            MemberInfo[] memInfo = type.GetMember(en.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(ExtraDescriptionAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    // 속성에 정의한 ExtraInfo 값 읽기
                    result = ((ExtraDescriptionAttribute)attrs[0]).ExtraInfo;
                    // Only the two-argument attribute constructor sets ExtraInfo. When ExtraInfo
                    // is null or empty, the member name is returned instead.
                    if (string.IsNullOrEmpty(result))
                        return en.ToString();
                    return result;
                }
            }
            return en.ToString();
        }

        public static Enum valueOf(Type type, int code)
        {
            Enum result = null;
            // Any failure of Enum.ToObject, such as a type that is not an enum, is swallowed and
            // yields null.
            try
            {
                result = (Enum)Enum.ToObject(type, code);
            }
            catch (Exception)
            {
            }
            return result;
        }

        public static int getCode(this Enum en)
        {
            return Convert.ToInt32(en);
        }
    }
}
