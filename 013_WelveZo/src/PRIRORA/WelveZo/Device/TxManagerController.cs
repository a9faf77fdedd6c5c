using WelveZo.Device;

namespace PRIRORA.WelveZo.Device
{
    /// <summary>
    ///     Provides methods and properties to control how device parameters are sent to a device.
    /// </summary>
    public sealed class TxManagerController
    {
        /// <summary>
        /// The value is in milliseconds and is shared by every TxManager. It is read each time an
        /// auto-validate timer is started, so a new value applies only to timers started
        /// afterwards.
        /// </summary>
        public static void SetAutoValidateTimeout(uint timeout)
        {
            TxManager.SetAutoValidateTimeout(timeout);
        }

        public static uint GetAutoValidateTimeout()
        {
            return TxManager.GetAutoValidateTimeout();
        }
    }
}
