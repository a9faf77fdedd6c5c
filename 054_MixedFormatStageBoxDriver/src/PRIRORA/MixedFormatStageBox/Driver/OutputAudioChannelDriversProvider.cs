/*
 * Collects the output channel drivers of a device into two fixed arrays at construction. The first
 * holds every output from the audio and AES collections; the second holds the leading part of that
 * same list that fits the routing device's receive channels. Both arrays are built once by the
 * constructor and returned unchanged by the properties, so later changes to the device are not
 * reflected. Dispose does no work here and exists for the IDisposable contract and for overriding
 * types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Routing;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    /// <summary>
    /// Provides access to the Audio channels on a device.
    /// </summary>
    public class OutputAudioChannelDriversProvider : IProvidesAudioChannelDrivers, IDisposable
    {
        /// <summary>
        /// Holds the outputs of the audio collection followed by those of the AES collection, in
        /// collection order.
        /// </summary>
        private readonly DanteDeviceIO[] _allChannels;
        /// <summary>
        /// Holds a prefix of that list trimmed to the routing device's receive channel count.
        /// </summary>
        private readonly DanteDeviceIO[] _mappedChannels;

        /// <summary>
        /// Constructor for an output device.
        /// </summary>
        internal OutputAudioChannelDriversProvider(DanteDeviceDriver device)
        {
            _allChannels = GetAllChannelsFor(device);
            _mappedChannels = GetMappedChannelsFor(device);
        }

        /// <summary>
        /// Absent collections are skipped, and OfType drops anything that is not a DanteDeviceIO,
        /// including nulls. A device with neither collection therefore yields an empty array.
        /// </summary>
        private DanteDeviceIO[] GetAllChannelsFor(DanteDeviceDriver device)
        {
            var signalProcessingDrivers = new List<DanteDeviceIO>();

            DeviceIOCollection analogueSignalProcessingChannels =
                device.GetDeviceIOCollection(SubHostId.Audio);
            if (analogueSignalProcessingChannels != null)
            {
                IEnumerable<DanteDeviceIO> audioChannels =
                    analogueSignalProcessingChannels.Outputs.OfType<DanteDeviceIO>();
                signalProcessingDrivers.AddRange(audioChannels);
            }

            DeviceIOCollection aesSignalProcessingChannels =
                device.GetDeviceIOCollection(SubHostId.Aes);
            if (aesSignalProcessingChannels != null)
            {
                IEnumerable<DanteDeviceIO> audioChannels =
                    aesSignalProcessingChannels.Outputs.OfType<DanteDeviceIO>();
                signalProcessingDrivers.AddRange(audioChannels);
            }

            return signalProcessingDrivers.ToArray();
        }

        private DanteDeviceIO[] GetMappedChannelsFor(DanteDeviceDriver device)
        {
            var allOutputChannels = new List<DanteDeviceIO>();

            DeviceIOCollection analogueIoChannels = device.GetDeviceIOCollection(SubHostId.Audio);
            if (analogueIoChannels != null)
            {
                IEnumerable<DanteDeviceIO> audioChannels = analogueIoChannels.Outputs.OfType<DanteDeviceIO>();
                allOutputChannels.AddRange(audioChannels);
            }

            DeviceIOCollection aesIoChannels = device.GetDeviceIOCollection(SubHostId.Aes);
            if (aesIoChannels != null)
            {
                IEnumerable<DanteDeviceIO> audioChannels = aesIoChannels.Outputs.OfType<DanteDeviceIO>();
                allOutputChannels.AddRange(audioChannels);
            }

            // Outputs are paired with the routing device's receive channels. Unlike the input side
            // there is no empty-list check first, but an empty list is never trimmed since a count
            // cannot be below zero. A null routing host or routing device leaves the list
            // untrimmed.
            RoutingDevice routingDevice = device.DanteRoutingDeviceHost?.RoutingDevice;
            if (routingDevice != null)
            {
                // Example: 8 audio outputs and 8 AES outputs make 16 entries, and with 12 receive
                // channels GetRange(0, 12) keeps all 8 audio outputs and the first 4 AES outputs.
                int mappableChannelsCount = routingDevice.DeviceRxChannels.AllChannels.Count();
                if (mappableChannelsCount < allOutputChannels.Count)
                {
                    return allOutputChannels.GetRange(0, mappableChannelsCount).ToArray();
                }
            }

            return allOutputChannels.ToArray();
        }

        /// <summary>
        /// The set of all <see cref="DanteDeviceIO"/> instances that can be routed.
        /// May differ to <see cref="RoutingMappedChannels"/> due to the capabilities of the DSP and the routing hardware.
        /// </summary>
        public IEnumerable<DanteDeviceIO> AllChannels
        {
            get { return _allChannels; }
        }

        /// <summary>
        /// The set of all <see cref="DanteDeviceIO"/> instances that can be mapped to audio routing channels.
        /// </summary>
        public IEnumerable<DanteDeviceIO> RoutingMappedChannels
        {
            get { return _mappedChannels; }
        }

        #region IDisposable

        /// <summary>
        /// Standard IDisposable.Dispose implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(canDisposeManagedResources: true);
        }

        /// <summary>
        /// Standard dispose method.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
        }

        #endregion
    }

}
