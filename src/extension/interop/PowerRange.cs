/*
 * Exposes the module's PowerRange to COM through IPowerRange, with read-only min and max accessors
 * that forward to the base class. ISelnoFenMethod returns it from GetPowerRange.
 */
using System.Runtime.InteropServices;

namespace com.draderio.lib.extension.interop
{
    [Guid("91D5AECA-ADC2-4A13-8024-7FF4F7C0D555")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class PowerRange : module.rfid.uhf.parameters.PowerRange, IPowerRange
    {
        public PowerRange() : base() { }

        int IPowerRange.getMin()
        {
            return base.getMin();
        }
        int IPowerRange.getMax()
        {
            return base.getMax();
        }
    }
}
