/*
 * Abstract base that leaves disposal to subclasses and answers both channel listings of
 * IProvidesAudioChannelDrivers with NotSupportedException.
 */
using System;
using System.Collections.Generic;

using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
    internal abstract class AudioChannelDriversProvider : IProvidesAudioChannelDrivers, IDisposable
    {
        public abstract void Dispose();

        /// <summary>
        /// Reached only through the interface, since both listings are explicit implementations.
        /// </summary>
        IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.AllChannels { get { throw new NotSupportedException(); } }

        IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.RoutingMappedChannels { get { throw new NotSupportedException(); } }
    }
}
