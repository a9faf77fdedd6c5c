using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// Provides <see cref="IEnumerable{DanteDeviceIO}"/> providing the input audio channel drivers.
    /// </summary>
    public class InputAudioChannelDriversProvider: IProvidesAudioChannelDrivers, IDisposable
    {
        #region Fields
        private readonly DanteDeviceIO[] allChannels;
        private readonly DanteDeviceIO[] routingMappedChannels;
        #endregion Fields

        #region Constructors and destructor
        #region Internal

        internal InputAudioChannelDriversProvider(DanteDeviceDriver deviceDriver)
        {
            this.allChannels = GetAllChannels(deviceDriver);
            // Needs allChannels to be set first, since it can be returned as the fallback.
            routingMappedChannels = GetRoutingMappedChannels(deviceDriver);
        }

        /// <summary>
        /// Collects the analogue and digital input channels of a DanteDeviceDriver.
        /// </summary>
        /// <param name="deviceDriver">The device driver to collect the input channels from.</param>
        /// <returns>An array of DanteDeviceIO objects representing the input channels.</returns>
        private DanteDeviceIO[] GetAllChannels(DanteDeviceDriver deviceDriver)
        {
            var returnValue = new List<DanteDeviceIO>();

            DeviceIOCollection analogCollection = deviceDriver.GetDeviceIOCollection(SubHostId.Audio);

            if (analogCollection != null)
                returnValue.AddRange(analogCollection.Inputs.OfType<DanteDeviceIO>());

            DeviceIOCollection digitalCollection = deviceDriver.GetDeviceIOCollection(SubHostId.Aes);

            if (digitalCollection != null)
                returnValue.AddRange(digitalCollection.Inputs.OfType<DanteDeviceIO>());

            return returnValue.ToArray();
        }

        /// <summary>
        /// Retrieves the transmit channel mapping for the specified device driver.
        /// </summary>
        /// <param name="deviceDriver">The device driver.</param>
        /// <returns>An array of DanteDeviceIO objects representing the channel mapping, or all input channels if no remapping applies.</returns>
        private DanteDeviceIO[] GetRoutingMappedChannels(DanteDeviceDriver deviceDriver)
        {
            var routingDevice =
                deviceDriver
                .DanteRoutingDeviceHost?
                .RoutingDevice;

            ushort count =
                SB_32_24_SpecificationAttribute
                .GetValue<ushort>(deviceDriver, x => x.AudioInputCount);

            ushort aesCount =
                SB_32_24_SpecificationAttribute
                .GetValue<ushort>(deviceDriver, x => x.AesInputCount);

            // Remapping is tried only when a routing device exists and it reports fewer transmit
            // channels than AudioInputCount plus AesInputCount; otherwise every input is listed as
            // routed.
            if (routingDevice != null && routingDevice.DeviceTxChannels.AllChannels.Count() < count + aesCount)
            {
                // With no analogue collection this falls through and returns allChannels.
                var aesInputs = deviceDriver.GetDeviceIOCollection(SubHostId.Audio)?.Inputs.OfType<DanteDeviceIO>().ToArray();

                if (aesInputs != null)
                {
                    var aes67Inputs = deviceDriver.GetDeviceIOCollection(SubHostId.Aes)?.Inputs.OfType<DanteDeviceIO>().ToArray();

                    // Only switches whose Enabled parameter is a BoolDeviceParameter are kept, so
                    // the pair index i counts those switches alone.
                    var switches =
                        deviceDriver
                        .GetDeviceIOCollection(SubHostId.ChannelSwitch)?
                        .Inputs
                        .OfType<ChannelSwitchInput>()
                        .Select(x => x.GetDeviceParameter<SwitchDeviceParameter>(ChannelSwitchInputParameterId.SourceSelect))
                        .OfType<BoolDeviceParameter>()
                        .ToArray();

                    // If the digital collection or the switch collection is missing, the analogue
                    // inputs are returned unswapped.
                    if (aes67Inputs != null && switches != null)
                    {
                        // Channels the switches cover sit at the tail of the analogue-collection
                        // array, so the first switched pair starts here; e.g. 8 entries and 2
                        // switches give c = 4.
                        int c = aesInputs.Count() - switches.Count() * 2;

                        for (int i = 0; i < switches.Count(); i++)
                        {
                            // An enabled switch i replaces the pair at c + 2i and c + 2i + 1 with
                            // the digital-collection entries 2i and 2i + 1; a disabled switch
                            // leaves that pair as it was.
                            if (switches[i].FormattedValue == true)
                            {
                                int ch = i * 2;
                                int channel = c + ch;

                                // This writes into the array just built from the analogue
                                // collection by ToArray, not into allChannels.
                                aesInputs[channel] = aes67Inputs[ch];
                                aesInputs[channel + 1] = aes67Inputs[ch + 1];
                            }
                        }
                    }

                    return aesInputs;
                }
            }

            return this.allChannels;
        }

        #endregion Internal

        #endregion Constructors and destructor

        #region Properties
        #region IProvidesAudioChannelDrivers members

        /// <summary>
        /// Gets the collection of all audio channels available for input.
        /// </summary>
        /// <returns>An enumerable collection of <see cref="DanteDeviceIO"/> representing the audio channels.</returns>
        public IEnumerable<DanteDeviceIO> AllChannels => allChannels;

        /// <summary>
        /// Gets the input audio channels that are mapped to a routing device.
        /// </summary>
        /// <returns>An array of DanteDeviceIO objects representing the mapped audio channels.</returns>
        public IEnumerable<DanteDeviceIO> RoutingMappedChannels => routingMappedChannels;

        #endregion IProvidesAudioChannelDrivers members
        #endregion Properties

        #region IDisposable members

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
        }
        #endregion IDisposable members
    }
}
