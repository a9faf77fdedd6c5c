using System.Collections.Generic;
using PRIRORA.TempestDante.IODevice;

namespace TempestDante.IODevice
{
  /// <summary>
  /// Base class for objects hosting DanteDeviceIOs; enumerating them is not supported here.
  /// </summary>
  abstract class DevicePluginDummy : IHostsDanteDeviceIO
  {
    /// <summary>
    /// All DanteDeviceIOs hosted by this object's device.
    /// </summary>
    IEnumerable<DanteDeviceIO> IHostsDanteDeviceIO.DanteDeviceIO => throw new System.NotSupportedException();
  }
}
