/*
 * Gives device driver factories a classification that is fixed once by the constructor, and a
 * device type taken from the generic argument.
 */
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Base class for device factory implementations.
    /// </summary>
    abstract class DeviceFactoryBase<TDevice> : DeviceDriverFactory
    {
        readonly DanteDeviceClassification deviceClassification;

        protected DeviceFactoryBase(DanteDeviceClassification deviceClassification)
        {
            this.deviceClassification = deviceClassification;
        }

        public override DanteDeviceClassification DeviceClassification => deviceClassification;

        /// <summary>
        /// A subclass of DeviceFactoryBase&lt;X&gt; reports typeof(X), and no instance of X is
        /// needed.
        /// </summary>
        public override System.Type DeviceType => typeof(TDevice);
    }
}
