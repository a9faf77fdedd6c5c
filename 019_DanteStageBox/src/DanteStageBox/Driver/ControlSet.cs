/*
 * Collects two sets of DeviceParameterId entries once by reflection: those tagged with
 * ChannelOwnershipMacroAttribute and those tagged with GpoOwnershipMacroAttribute. Two extension
 * methods each pass one set to ReplaceMemory together with a domain. ExtractAssembly pairs
 * DomainId.Device with the channel-ownership ids, and FreeAssembly pairs DomainId.Gpo with the
 * GPO-ownership ids.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;
using System.Linq;
using DeviceParameterId = PRIRORA.DanteStageBox.DeviceParameterId;

namespace DanteStageBox.Driver
{
    internal static partial class ControlSet
    {
        /// <summary>
        /// Holds only enum members whose ChannelOwnershipMacroAttribute lookup is non-null; built
        /// once when the class is first used.
        /// </summary>
        private static readonly DeviceParameterId[]
            channelOwnershipMacroIds =
                AttributeHelpers
                    .GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>()
                    .Where( c => c.Value != null )
                    .Select( c => c.Key )
                    .ToArray();
        /// <summary>
        /// Same filtering as above, but for members carrying GpoOwnershipMacroAttribute; the two
        /// arrays are independent, and a member tagged with both appears in both.
        /// </summary>
        private static readonly DeviceParameterId[]
            gpoOwnershipMacroIds =
                AttributeHelpers
                    .GetFromEnumEntries<DeviceParameterId, GpoOwnershipMacroAttribute>()
                    .Where( c => c.Value != null )
                    .Select( c => c.Key )
                    .ToArray();

        /// <param name="device">Must satisfy IHostsDanteDeviceIO.</param>
        public static void ExtractAssembly
            <TDevice>
            ( this TDevice device )
                where TDevice :
                    IHostsAccessibleDeviceParameters<DeviceParameterId>
                    , IHostsDanteDeviceIO
        {
            ReplaceMemory( device, DomainId.Device, channelOwnershipMacroIds );
        }
        public static void FreeAssembly
            <TDevice>
            ( this TDevice device )
                where TDevice :
                    IHostsAccessibleDeviceParameters<DeviceParameterId>
                    , IHostsDanteDeviceIO
        {
            ReplaceMemory( device, DomainId.Gpo, gpoOwnershipMacroIds );
        }
    }
}
