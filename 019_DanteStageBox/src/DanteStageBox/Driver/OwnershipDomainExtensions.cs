using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Extra methods for claiming the ownership of a device's channels.
    /// </summary>
    static partial class OwnershipDomainExtensions
    {
        /// <summary>
        /// Claims all the channels that are claimable
        /// </summary>
        /// <param name="devices">The device whose channels are claimed.</param>
        public static void AddChannelOwnershipDomain<T>(this T devices)
        where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            // Channel ownership is claimed in the AnalogueInputChannel domain, and GPO ownership in the
            // Gpo domain.
            AddOwnershipDomain(devices, DomainId.AnalogueInputChannel, ChannelOwnershipMacroAttributes);
        }

        /// <summary>
        /// The <see cref="DeviceParameterId"/>s that are attributed for being available for control claiming.
        /// </summary>
        static readonly DeviceParameterId[] ChannelOwnershipMacroAttributes =
            AttributeHelpers.GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>()
                            .Where(kvp => kvp.Value != null)
                            .Select(kvp => kvp.Key)
                            .ToArray();

        /// <summary>
        /// Claims all the GPO channels that are claimable
        /// </summary>
        /// <param name="devices">The device whose GPO channels are claimed.</param>
        public static void AddGpoOwnershipDomain<T>(this T devices)
        where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            AddOwnershipDomain(devices, DomainId.Gpo, GpoOwnershipMacroAttributes);
        }

        /// <summary>
        /// The <see cref="DeviceParameterId"/>s of GPOs that are attributed for being available for control claiming.
        /// </summary>
        static readonly DeviceParameterId[] GpoOwnershipMacroAttributes =
            AttributeHelpers.GetFromEnumEntries<DeviceParameterId, GpoOwnershipMacroAttribute>()
                            .Where(kvp => kvp.Value != null)
                            .Select(kvp => kvp.Key)
                            .ToArray();

        /// <summary>
        /// Registers the ownership contexts of the device's I/O in the domain with each macro parameter.
        /// </summary>
        static void AddOwnershipDomain<T>(T devices, DomainId domainId, DeviceParameterId[] macroParameterIds)
        where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            var contexts = devices.DanteDeviceIO.Where(io => io.OwnershipDomainId == domainId)
                                  .OfType<IOwnable>().Select(io => io.OwnershipContext).ToArray();
            foreach (var parameterId in macroParameterIds)
            {
                devices.GetDeviceParameter<OwnershipMacroDeviceParameter>(parameterId).RegisterOwnershipContexts(contexts);
            }
        }
    }
}
