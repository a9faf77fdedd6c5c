using System.Collections.Generic;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Anything holding device I/O collections (inputs and outputs with their parameters).
    /// </summary>
    public interface IHasDeviceIO
    {
        IEnumerable<DeviceIOCollection> DeviceIOCollections { get; }
    }
}
