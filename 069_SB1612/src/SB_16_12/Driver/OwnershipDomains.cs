/*
 * Links ownership domains to the device's ownership macro parameters. The macro ids are collected
 * once from the DeviceParameterId enum's attributes. AddChannelOwnershipDomain then gives each
 * macro the ownership contexts of the host's IO in one domain.
 */
using PRIRORA.SB_16_12;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;
using System.Linq;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using DomainId = PRIRORA.WelveZo.Ownership.DomainId;

namespace SB_16_12.Driver
{
    internal static class OwnershipDomains
    {
        /// <summary>
        /// Keeps only enum entries whose ChannelOwnershipMacroAttribute value is non-null and takes
        /// their ids. The array is computed once, when the class is first used.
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

        /// <summary>
        /// Gives each channel ownership macro of the device the ownership contexts of the device's
        /// IO that belong to the domain; IO with no ownership domain joins none.
        /// </summary>
        public static void AddChannelOwnershipDomain<T>(T host, DomainId domainId)
            where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            // IO with a null or different OwnershipDomainId is dropped, as is IO that is not
            // IOwnable. For example, with IO in domains D and E and one with no domain, a call for
            // D yields one context.
            var ownershipContexts = host.DanteDeviceIO
                .Where(io => io.OwnershipDomainId.HasValue && io.OwnershipDomainId.Value == domainId)
                .OfType<IOwnable>()
                .Select(ownable => ownable.OwnershipContext)
                .ToArray();

            // Every macro id receives the same array. The cast throws InvalidCastException if the
            // host's parameter for an id is not an OwnershipMacroDeviceParameter.
            foreach (var parameterId in ownershipMacroParameterIds)
            {
                ((OwnershipMacroDeviceParameter)host.ParametersById[parameterId]).RegisterOwnershipContexts(ownershipContexts);
            }
        }
    }
}
