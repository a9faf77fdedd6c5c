/*
 * Creates device drivers of one fixed classification and reports TDevice as their type.
 * CreateDevice wraps the host and slot index into a DeviceDriverConstructionArgs and passes it to
 * the ConstructDevice that each subclass supplies. Both properties are sealed, so they always
 * reflect the constructor argument and the type parameter.
 */
using System;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Common functionality for device factories, which by convention take the inner type as a constructor to create the device.
    /// </summary>
	internal abstract class DeviceDriverFactoryBase<TDevice> : DeviceDriverFactory
	{
		protected DeviceDriverFactoryBase(DanteDeviceClassification aDeviceClassification)
		{
			aDanteDeviceClassification = aDeviceClassification;
		}

        public sealed override DanteDeviceClassification DeviceClassification
		{
            get { return aDanteDeviceClassification; }
		}

		public sealed override Type DeviceType
        {
            // Reports typeof(TDevice) whatever ConstructDevice returns, since nothing here ties
            // the two together.
            get { return typeof (TDevice); }
		}

		protected sealed override DeviceDriverBase CreateDevice(
            IHostsDevices host,
            ushort indexOnHost)
        {
            // Bundling host and indexOnHost into one args object gives ConstructDevice overrides a
            // single parameter.
            return ConstructDevice(new DeviceDriverConstructionArgs(host, indexOnHost));
		}

		protected abstract DeviceDriverBase ConstructDevice(DeviceDriverConstructionArgs data);

        private readonly DanteDeviceClassification aDanteDeviceClassification;

	}
}
