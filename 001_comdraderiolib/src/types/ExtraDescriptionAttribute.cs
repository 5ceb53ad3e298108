namespace com.draderio.lib.types
{
    using System.ComponentModel;

    /// <summary>
    /// Adds an optional second string to a description. ExtraInfo stays null when only the
    /// description is given.
    /// </summary>
    public class ExtraDescriptionAttribute : DescriptionAttribute
    {
        public ExtraDescriptionAttribute(string description) : base(description)
        {
        }

        public ExtraDescriptionAttribute(string description, string extraInfo) : base(description)
        {
            this.ExtraInfo = extraInfo;
        }

        public string ExtraInfo { get; private set; }
    }
}
