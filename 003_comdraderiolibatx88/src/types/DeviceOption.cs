/*
 * Declares an empty sealed options type that has only a parameterless constructor and holds no
 * state.
 */
#region Using Directives
using com.draderio.lib.util;
#endregion

namespace com.draderio.lib.atx88.types
{
    public sealed class DeviceOption
    {
        #region Constructors
        public DeviceOption()
        {
        }
        #endregion
    }
}
