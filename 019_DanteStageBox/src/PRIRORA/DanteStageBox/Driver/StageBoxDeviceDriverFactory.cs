/*
 * Base for stage box driver factories. It fixes the device classification given to its constructor
 * and reports TDevice as the device type, leaving subclasses only CreateDeviceDriver to implement.
 * The sealed CreateDevice override packs host and index into construction args and hands them on.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System;
    using Construction;
    using IODevice;
    using TempestDante.IODevice;
    using TempestDante.IODevice.Construction;

    internal abstract class StageBoxDeviceDriverFactory<TDevice> : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification m_deviceClassification;

        protected abstract DeviceDriverBase CreateDeviceDriver(DeviceDriverConstructionArgs constructionArgs);

        protected StageBoxDeviceDriverFactory(DanteDeviceClassification deviceClassification)
        {
            this.m_deviceClassification = deviceClassification;
        }

        public sealed override DanteDeviceClassification DeviceClassification
        {
            get { return this.m_deviceClassification; }
        }

        public sealed override Type DeviceType
        {
            get { return typeof (TDevice); }
        }

        /// <summary>
        /// The host and indexOnHost pass through unchanged, and whatever the subclass returns is
        /// returned as is.
        /// </summary>
        protected sealed override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            DeviceDriverConstructionArgs constructionArgs = new DeviceDriverConstructionArgs(host, indexOnHost);
            return this.CreateDeviceDriver(constructionArgs);
        }
    }
}
