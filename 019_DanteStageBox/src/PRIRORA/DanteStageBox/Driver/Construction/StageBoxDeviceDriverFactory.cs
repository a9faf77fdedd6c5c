using System;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.DanteStageBox.Driver.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    /// <summary>
    /// Base for driver factories whose reported DeviceType is TDriver. Subclasses create the driver
    /// only through CreateDeviceDriver.
    /// </summary>
    internal abstract class StageBoxDeviceDriverFactory<TDriver> : DeviceDriverFactory
    {
        readonly DanteDeviceClassification 
            deviceClassification;

        /// <summary>
        /// Receives the host and index bundled into construction args and returns the driver
        /// instance.
        /// </summary>
        protected abstract DeviceDriverBase CreateDeviceDriver(DeviceDriverConstructionArgs constructionArgs);

        protected StageBoxDeviceDriverFactory(DanteDeviceClassification deviceClassification)
        {
            this.deviceClassification = deviceClassification;
        }

        /// <summary>
        /// Sealed, so the classification is fixed when the factory is constructed.
        /// </summary>
        public sealed override DanteDeviceClassification DeviceClassification
        {
            get { return deviceClassification; }
        }

        public sealed override Type DeviceType
        {
            get { return typeof(TDriver); }
        }

        /// <summary>
        /// Sealed, so every creation goes through CreateDeviceDriver with the host and index passed along
        /// unchanged.
        /// </summary>
        protected sealed override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            return CreateDeviceDriver(new DeviceDriverConstructionArgs(host, indexOnHost));
        }
    }
}
