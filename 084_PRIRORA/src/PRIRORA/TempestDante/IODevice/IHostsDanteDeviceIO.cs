/*
 * Exposes a host's DanteDeviceIO objects as an enumerable sequence.
 */
using System.Collections.Generic;

namespace PRIRORA.TempestDante.IODevice
{
    public interface IHostsDanteDeviceIO
    {
        IEnumerable<DanteDeviceIO> DanteDeviceIO { get; }
    }
}
