/*
 * Implements IProvidesAudioChannelDrivers through explicit members only, so both channel lists can
 * be reached only through the interface, and reading either one throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
    /// <summary>
    /// Base for audio channel driver providers that do not expose their channels.
    /// </summary>
    internal abstract class UnsupportedAudioChannelDriversProvider : IProvidesAudioChannelDrivers, IDisposable
    {
        protected UnsupportedAudioChannelDriversProvider()
        {
        }

        /// <summary>
        /// Abstract, so each subclass decides what it releases.
        /// </summary>
        public abstract void Dispose();

        IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.AllChannels
        {
            get { throw new NotSupportedException(); }
        }

        IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.RoutingMappedChannels
        {
            get { throw new NotSupportedException(); }
        }
    }
}
