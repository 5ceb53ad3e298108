/*
 * Wraps the reader's NotifyMethod for COM, forwarding the integer value and the per-index method
 * flags of INotifyMethod straight to the base class. ISelnoFenMethod uses it for button and alert
 * notifications.
 */
using System.Runtime.InteropServices;

namespace com.draderio.lib.extension.interop
{
    [Guid("ADB5CB4A-C39E-4805-9002-05A24DCB003C")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class NotifyMethod : reader.parameters.NotifyMethod, INotifyMethod
    {
        /// <summary>
        /// Public parameterless constructor needed for COM creation.
        /// </summary>
        public NotifyMethod() : base() { }

        int INotifyMethod.getValue()
        {
            return base.getValue();
        }
        void INotifyMethod.setValue(int value)
        {
            base.setValue(value);
        }
        bool INotifyMethod.getMethod(int index)
        {
            return base.getMethod(index);
        }
        void INotifyMethod.setMethods(int index, bool enable)
        {
            base.setMethods(index, enable);
        }
    }
}
