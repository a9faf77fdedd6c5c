/*
 * Collects, once per type load, the device parameter IDs whose enum entries carry a
 * channel-ownership or GPO-ownership macro attribute. The two extension methods pass these fixed
 * ID sets to ReplaceMemory for particular domains.
 */
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
    internal static partial class MemoryInvoker
    {
        /// <summary>
        /// Keeps only entries whose attribute value is non-null, so unmarked IDs are excluded.
        /// </summary>
        private static readonly DeviceParameterId[] channelOwnershipParameterIds = (from member in AttributeHelpers.GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>()
            where member.Value != null
            select member.Key).ToArray();

        /// <summary>
        /// Uses the same non-null filter as the channel list, applied to the GPO attribute.
        /// </summary>
        private static readonly DeviceParameterId[] gpoOwnershipParameterIds = (from member in AttributeHelpers.GetFromEnumEntries<DeviceParameterId, GpoOwnershipMacroAttribute>()
            where member.Value != null
            select member.Key).ToArray();

        public static void ExtractAssembly<TDevice>(this TDevice f) where TDevice : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            // Model is replaced before CondensedFormat, and both use the same channel ID set.
            ReplaceMemory(f, DomainId.Model, MemoryInvoker.channelOwnershipParameterIds);
            ReplaceMemory(f, DomainId.CondensedFormat, MemoryInvoker.channelOwnershipParameterIds);
        }

        public static void FreeAssembly<TDevice>(this TDevice f) where TDevice : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            // Only the State domain is touched, and only with the GPO IDs.
            ReplaceMemory(f, DomainId.State, MemoryInvoker.gpoOwnershipParameterIds);
        }
    }
}
