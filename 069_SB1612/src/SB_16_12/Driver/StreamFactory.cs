using PRIRORA.SB_16_12;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;
using System.Linq;

namespace SB_16_12.Driver
{
    internal static class StreamFactory
    {
        /// <summary>
        /// Collects, once per type, the DeviceParameterId entries that carry a
        /// ChannelOwnershipMacroAttribute. An id without the attribute has a null value and is
        /// dropped by the filter.
        /// </summary>
        private static readonly DeviceParameterId[] ownershipMacroParameterIds = AttributeHelpers.GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>()
            .Where(entry =>
            {
                return entry.Value != null;
            })
            .Select(entry =>
            {
                return entry.Key;
            })
            .ToArray();
    }
}
