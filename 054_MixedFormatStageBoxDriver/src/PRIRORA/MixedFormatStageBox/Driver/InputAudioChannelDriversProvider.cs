/*
 * Collects the input channel drivers of a device into two fixed arrays at construction. The first
 * holds every input from the audio and AES collections; the second holds the leading part of that
 * same list that fits the routing device's transmit channels. Both arrays are built once by the
 * constructor and returned unchanged by the properties, so later changes to the device's
 * collections are not reflected. Dispose does no work here and exists for the IDisposable contract
 * and for overriding types.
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
    public class InputAudioChannelDriversProvider : IProvidesAudioChannelDrivers, IDisposable
    {
        /// <summary>
        /// Holds the inputs of the audio collection followed by those of the AES collection, in
        /// collection order.
        /// </summary>
        private readonly DanteDeviceIO[] _allChannels;
        /// <summary>
        /// Holds a prefix of the same ordered list, trimmed to the number of transmit channels the
        /// routing device offers.
        /// </summary>
        private readonly DanteDeviceIO[] _mappedChannels;

        /// <summary>
        /// Constructor for an input device.
        /// </summary>
        internal InputAudioChannelDriversProvider(DanteDeviceDriver device)
        {
            _allChannels = GetAllChannelsFor(device);
            _mappedChannels = GetMappedChannelsFor(device);
        }

        /// <summary>
        /// Missing collections are skipped rather than treated as errors. OfType drops any entry
        /// that is not a DanteDeviceIO, including nulls, so with neither collection present the
        /// result is an empty array.
        /// </summary>
        private DanteDeviceIO[] GetAllChannelsFor(DanteDeviceDriver device)
        {
            var signalProcessingDrivers = new List<DanteDeviceIO>();

            DeviceIOCollection analogueSignalProcessingChannels =
                device.GetDeviceIOCollection(SubHostId.Audio);
            if (analogueSignalProcessingChannels != null)
            {
                IEnumerable<DanteDeviceIO> audioChannels =
                    analogueSignalProcessingChannels.Inputs.OfType<DanteDeviceIO>();
                signalProcessingDrivers.AddRange(audioChannels);
            }

            DeviceIOCollection aesSignalProcessingChannels =
                device.GetDeviceIOCollection(SubHostId.Aes);
            if (aesSignalProcessingChannels != null)
            {
                IEnumerable<DanteDeviceIO> audioChannels =
                    aesSignalProcessingChannels.Inputs.OfType<DanteDeviceIO>();
                signalProcessingDrivers.AddRange(audioChannels);
            }

            return signalProcessingDrivers.ToArray();
        }

        private DanteDeviceIO[] GetMappedChannelsFor(DanteDeviceDriver device)
        {
            var allInputChannels = new List<DanteDeviceIO>();

            DeviceIOCollection analogueIoChannels = device.GetDeviceIOCollection(SubHostId.Audio);
            if (analogueIoChannels != null)
            {
                IEnumerable<DanteDeviceIO> audioChannels = analogueIoChannels.Inputs.OfType<DanteDeviceIO>();
                allInputChannels.AddRange(audioChannels);
            }

            DeviceIOCollection aesIoChannels = device.GetDeviceIOCollection(SubHostId.Aes);
            if (aesIoChannels != null)
            {
                IEnumerable<DanteDeviceIO> audioChannels = aesIoChannels.Inputs.OfType<DanteDeviceIO>();
                allInputChannels.AddRange(audioChannels);
            }

            // The routing device is only consulted when there is at least one input to trim.
            if (allInputChannels.Count > 0)
            {
                // Inputs are paired with the routing device's transmit channels. A null routing
                // host or routing device leaves the list untrimmed.
                RoutingDevice routingDevice = device.DanteRoutingDeviceHost?.RoutingDevice;
                if (routingDevice != null)
                {
                    // Example: 16 audio inputs and 8 AES inputs make 24 entries, and with 16
                    // transmit channels GetRange(0, 16) keeps the 16 audio inputs and drops every
                    // AES input. With 24 or more transmit channels the full list is returned.
                    int mappableChannelsCount = routingDevice.DeviceTxChannels.AllChannels.Count();
                    if (mappableChannelsCount < allInputChannels.Count)
                    {
                        return allInputChannels.GetRange(0, mappableChannelsCount).ToArray();
                    }
                }
            }

            return allInputChannels.ToArray();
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
