/*
 * DescriptionAttribute with an optional second text: the name becomes Description, and ExtraInfo
 * is set only by the two-argument constructor, otherwise it stays null.
 */
namespace com.draderio.lib.types
{
    using System.ComponentModel;

    public class ExtraDescriptionAttribute : DescriptionAttribute
    {
        public ExtraDescriptionAttribute(string name) : base(name)
        {
        }

        public ExtraDescriptionAttribute(string name, string subname) : base(name)
        {
            this.ExtraInfo = subname;
        }

        public string ExtraInfo { get; private set; }
    }
}
