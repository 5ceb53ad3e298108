/*
 * Exposes the module's Mask6cPattern to COM through IMask6cPattern, with each explicit member
 * forwarding to the base class. ISelnoFenMethod takes and returns this class for select mask
 * patterns.
 */
using System.Runtime.InteropServices;

namespace com.draderio.lib.extension.interop
{
    [Guid("604D2B44-70C8-4F77-9A31-7835D642D222")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Mask6cPattern : module.rfid.uhf.parameters.Mask6cPattern, IMask6cPattern
    {
        /// <summary>
        /// COM creation needs this public parameterless constructor.
        /// </summary>
        public Mask6cPattern() : base() { }

        #region IMask6cPattern Members

        string IMask6cPattern.getPattern()
        {
            return base.getPattern();
        }

        void IMask6cPattern.setPattern(string pattern)
        {
            base.setPattern(pattern);
        }

        int IMask6cPattern.getLength()
        {
            return base.getLength();
        }

        void IMask6cPattern.setLength(int length)
        {
            base.setLength(length);
        }

        #endregion
    }
}
