/*
 * Leaves device lookup unimplemented: both ILooksUpDevices members, when called through the
 * interface, throw NotSupportedException, whatever a subclass adds.
 */
using WelveZo.Device;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device
{
    /// <summary>
    /// A decorator for <see cref="ILooksUpDevices"/>.
    /// </summary>
    internal abstract class CommandFactory : ILooksUpDevices
    {
        IxsaRio[] ILooksUpDevices.AllDevices
        {
            get { throw new System.NotSupportedException(); }
        }

        /// <summary>
        /// The deviceId argument is never read.
        /// </summary>
        IxsaRio[] ILooksUpDevices.GetDevices(DanteFacade.DeviceId deviceId)
        {
            throw new System.NotSupportedException();
        }
    }
}
