/*
 * Gathers a device's output channel drivers into one array at construction: analogue outputs from
 * the Audio sub-host first, then digital outputs from the Aes sub-host. Unlike the input side, no
 * routing remapping is done, so both exposed collections return the same array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.Driver
{
    public class OutputAudioChannelDriversProvider: IProvidesAudioChannelDrivers, IDisposable
    {
        private readonly DanteDeviceIO[] channels;

        internal OutputAudioChannelDriversProvider(DanteDeviceDriver deviceDriver)
        {
            this.channels = GetAllChannels(deviceDriver);
        }

        /// <summary>
        /// A missing sub-host collection is skipped rather than failing, so a device with no Aes
        /// collection yields only its analogue outputs. OfType drops any entry that is not a
        /// DanteDeviceIO.
        /// </summary>
        private DanteDeviceIO[] GetAllChannels(DanteDeviceDriver deviceDriver)
        {
            var returnValue = new List<DanteDeviceIO>();
            DeviceIOCollection analogCollection = deviceDriver.GetDeviceIOCollection(SubHostId.Audio);

            if (analogCollection != null)
                returnValue.AddRange(analogCollection.Outputs.OfType<DanteDeviceIO>());

            DeviceIOCollection digitalCollection = deviceDriver.GetDeviceIOCollection(SubHostId.Aes);

            if (digitalCollection != null)
                returnValue.AddRange(digitalCollection.Outputs.OfType<DanteDeviceIO>());

            return returnValue.ToArray();
        }

        public IEnumerable<DanteDeviceIO> AllChannels => channels;

        public IEnumerable<DanteDeviceIO> RoutingMappedChannels => channels;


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
