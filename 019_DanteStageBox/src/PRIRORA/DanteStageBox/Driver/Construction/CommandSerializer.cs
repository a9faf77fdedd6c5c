using System;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.DanteStageBox.Driver.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    /// <summary>
    /// Base for driver factories whose reported DeviceType is TDriver. Subclasses create the driver
    /// only through JoinPlugin.
    /// </summary>
    internal abstract class CommandSerializer<TDriver> : DeviceDriverFactory
    {
        readonly DanteDeviceClassification 
            captionList;

        /// <summary>
        /// Receives the host and index bundled into construction args and returns the driver
        /// instance.
        /// </summary>
        protected abstract DeviceDriverBase JoinPlugin(DeviceDriverConstructionArgs captionList);

        protected CommandSerializer(DanteDeviceClassification captionList)
        {
            this.captionList = captionList;
        }

        /// <summary>
        /// Sealed, so the classification is fixed when the factory is constructed.
        /// </summary>
        public sealed override DanteDeviceClassification DeviceClassification
        {
            get { return captionList; }
        }

        public sealed override Type DeviceType
        {
            get { return typeof(TDriver); }
        }

        /// <summary>
        /// Sealed, so every creation goes through JoinPlugin with the host and index passed along
        /// unchanged.
        /// </summary>
        protected sealed override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            return JoinPlugin(new DeviceDriverConstructionArgs(host, indexOnHost));
        }
    }
}
