/*
 * Adds two extension methods to devices that host both device parameters and Dante IO. Each method
 * passes GenerateAspect a domain value and the ids of one ownership macro group.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;
using System.Linq;

namespace DanteStageBox.Driver
{
    internal static partial class OutlineTable
    {
        /// <summary>
        /// Computed once at type initialization. It keeps the DeviceParameterId entries whose
        /// attribute value is non-null, in the order AttributeHelpers returns them.
        /// </summary>
        private static readonly DeviceParameterId[] channelOwnershipMacroParameters = AttributeHelpers.GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>().Where(entry => entry.Value != null).Select(entry => entry.Key).ToArray();
        private static readonly DeviceParameterId[] gpoOwnershipMacroParameters = AttributeHelpers.GetFromEnumEntries<DeviceParameterId, GpoOwnershipMacroAttribute>().Where(entry => entry.Value != null).Select(entry => entry.Key).ToArray();

        public static void SelectSolution<T>(this T device) where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            // The channel macro ids go with domain value 1, while DeployDeployment pairs the GPO
            // ids with 2.
            GenerateAspect(device, (DomainId)1, channelOwnershipMacroParameters);
        }

        public static void DeployDeployment<T>(this T device) where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            GenerateAspect(device, (DomainId)2, gpoOwnershipMacroParameters);
        }

    }
}
