/*
 * Description attribute with an optional second string, ExtraInfo, which
 * EnumExtension.getExtraInfo reads; its base description serves EnumExtension.toString.
 */
using System.ComponentModel;

namespace com.draderio.lib.types
{
    public sealed class ExtraDescriptionAttribute : DescriptionAttribute
    {
        private string mExtraInfo;

        public string ExtraInfo
        {
            get
            {
                return mExtraInfo;
            }
            private set
            {
                mExtraInfo = value;
            }
        }

        /// <summary>
        /// ExtraInfo stays null here, so getExtraInfo falls back to the member name.
        /// </summary>
        public ExtraDescriptionAttribute(string description) : base(description)
        {
        }

        public ExtraDescriptionAttribute(string description, string extraInfo) : base(description)
        {
            ExtraInfo = extraInfo;
        }
    }
}
