using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// This class provides Dante audio channel device IOs that are mapped via an object that
    /// specifies the mapping logically.
    /// </summary>
    public class DefaultAudioChannelDriversProvider : IProvidesAudioChannelDrivers, IDisposable
    {
        private DeviceIOCollection deviceIoCollection;

        private Func<DeviceIOCollection, IEnumerable<DanteDeviceIO>> selectChannels;

        /// <summary>
        /// Creates an instance of a mapper with one providing specification.
        /// </summary>
        /// <param name="driver">Driver to map to.</param>
        /// <param name="selectAudioChannelDrivers">Function that specifies how the driver's channels should be mapped.</param>
        public DefaultAudioChannelDriversProvider(DanteDeviceDriver driver,
            Func<DeviceIOCollection, IEnumerable<DanteDeviceIO>> selectAudioChannelDrivers)
        {
           // Only the Audio sub-host's IO collection is held. The selector decides which of its
           // channels are exposed.
           deviceIoCollection = driver.GetDeviceIOCollection(SubHostId.Audio);
           selectChannels = selectAudioChannelDrivers;
        }

        #region All channels

        /// <summary>
        /// Gets the device IO collection of the ALL channels, i.e. channels that are currently
        /// mapped to the driver and those mapped by the other audio I/O providers (i.e. meters).
        /// </summary>
        public IEnumerable<DanteDeviceIO> AllChannels
        {
            get
            {
                // After Dispose the collection is null, so an empty sequence is returned instead
                // of calling the cleared selector.
                return deviceIoCollection == null
                    ? Enumerable.Empty<DanteDeviceIO>()
                    : selectChannels(deviceIoCollection);
            }
        }
        #endregion

        #region Routing mapped channels

        /// <summary>
        /// Gets the device IO collection of routing mapped channels.
        /// </summary>
        public IEnumerable<DanteDeviceIO> RoutingMappedChannels
        {
            get
            {
                // This returns an empty sequence once the provider is disposed.
                return deviceIoCollection == null
                    ? Enumerable.Empty<DanteDeviceIO>()
                    : selectChannels(deviceIoCollection);
            }
        }
        #endregion

        /// <summary>
        /// Releases the mapper's references.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the mapper's references.
        /// </summary>
        /// <param name="canDisposeManagedResources">If true release all allocated managed resources.</param>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // Only references are dropped. The collection itself is owned by the driver and is
                // not disposed here.
                deviceIoCollection = null;
                selectChannels = null;
            }
        }
    }
}
