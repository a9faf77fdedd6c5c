/*
 * Disposable provider of DanteDeviceIO channels: all channels, and a separate routing-mapped
 * sequence.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.TempestDante.IODevice
{
    public interface IProvidesAudioChannelDrivers : IDisposable
    {
        IEnumerable<DanteDeviceIO> AllChannels { get; }
        IEnumerable<DanteDeviceIO> RoutingMappedChannels { get; }
    }
}
