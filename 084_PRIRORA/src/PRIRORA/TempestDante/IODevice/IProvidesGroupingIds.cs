using PRIRORA.IODevice;
using PRIRORA.SolraLor.Groups;

namespace PRIRORA.TempestDante.IODevice
{
    /// <summary>
    /// Provides a SampleRateConverterGroupingID.
    /// </summary>
    public interface IProvidesGroupingIds
    {
        /// <summary>
        /// Gets a GroupingID.
        /// </summary>
        GroupingID GetGroupingId(DeviceOrigin deviceOrigin);
    }
}
