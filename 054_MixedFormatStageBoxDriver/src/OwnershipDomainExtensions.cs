/*
 * Registers ownership domains on a context that hosts both device parameters and Dante device IO,
 * choosing the parameter IDs by enum attributes. The ID lists are computed once, when the class is
 * first initialised, and the methods below reuse them on every call.
 */
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.WelveZo.Annotations;

namespace MixedFormatStageBox.Driver
{
    internal static partial class OwnershipDomainExtensions
    {
        /// <summary>
        /// Keeps each DeviceParameterId entry whose paired ChannelOwnershipMacroAttribute value is
        /// not null, and drops the attribute to leave only the IDs.
        /// </summary>
        private static readonly DeviceParameterId[] _channelOwnershipParameterIds = AttributeHelpers.GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>()
            .Where(pair => pair.Value != null)
            .Select(pair => pair.Key)
        .ToArray();

        /// <summary>
        /// Uses the same selection as the channel list, but keyed on GpoOwnershipMacroAttribute.
        /// </summary>
        private static readonly DeviceParameterId[] _gpoOwnershipParameterIds = AttributeHelpers.GetFromEnumEntries<DeviceParameterId, GpoOwnershipMacroAttribute>()
            .Where(pair => pair.Value != null)
            .Select(pair => pair.Key)
        .ToArray();

        public static void AddChannelOwnershipDomain<T>(this T context)
            where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO 
        {
            // The same channel ownership parameters are registered in both the AnalogueInputChannel and the DigitalInputChannel
            // domain.
            AddOwnershipDomain(context, DomainId.AnalogueInputChannel, _channelOwnershipParameterIds);
            AddOwnershipDomain(context, DomainId.DigitalInputChannel, _channelOwnershipParameterIds);
        }

        public static void AddGpoOwnershipDomain<T>(this T context)
            where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO 
        {
            // GPO ownership parameters are registered only in the Gpo domain.
            AddOwnershipDomain(context, DomainId.Gpo, _gpoOwnershipParameterIds);
        }
    }
}
