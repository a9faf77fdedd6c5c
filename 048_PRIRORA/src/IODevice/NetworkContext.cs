/*
 * Abstract device IO builder whose sealed build step ignores the profile and always returns an
 * empty DeviceIO array.
 */
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.Categories.Audio;

namespace IODevice
{
    abstract class NetworkContext : PRIRORA.IODevice.DeviceIOBuilder
    {
        protected NetworkContext() {}

        public override sealed PRIRORA.IODevice.DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            return new PRIRORA.IODevice.DeviceIO[0];
        }
    }
}
