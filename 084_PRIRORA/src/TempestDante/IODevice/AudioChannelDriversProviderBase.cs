/*
 * Abstract base that leaves disposal to subclasses and implements both channel enumerations of
 * IProvidesAudioChannelDrivers explicitly, so reading either one through the interface throws
 * NotSupportedException.
 */
using System;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
  /// <summary>
  /// Base class for providers of audio channel drivers.
  /// </summary>
  abstract class AudioChannelDriversProviderBase : IProvidesAudioChannelDrivers, IDisposable
  {
    public abstract void Dispose();

    System.Collections.Generic.IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.AllChannels
    {
      get { throw new NotSupportedException(); }
    }

    System.Collections.Generic.IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.RoutingMappedChannels { get { throw new NotSupportedException(); } }
  }
}
