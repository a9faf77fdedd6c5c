/*
 * Abstract base for per-driver-type factories: a subclass names the classification and driver type
 * it serves and builds a driver at a host index.
 */
using System;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.IODevice;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    /// <summary>
    /// Factory class for device driver construction.
    /// </summary>
    public abstract class DeviceDriverFactory
    {
        public abstract DanteDeviceClassification DeviceClassification { get; }

        public abstract Type DeviceType { get; }

        protected internal abstract DeviceDriverBase CreateDevice(IHostsDevices host, UInt16 indexOnHost);

        /// <summary>
        /// Virtual so a factory can map Dante ids its own way.
        /// </summary>
        public virtual string ConvertDanteDeviceIdToDriverDeviceId(DanteFacade.DeviceId danteDeviceId)
        {
            return DanteDeviceDriver.ConvertDanteDeviceIdToDriverId(danteDeviceId);
        }
    }
}
