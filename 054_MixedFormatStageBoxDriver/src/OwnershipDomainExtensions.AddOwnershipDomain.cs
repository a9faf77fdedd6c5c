using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;

namespace MixedFormatStageBox.Driver
{
    internal static partial class OwnershipDomainExtensions
    {
        /// <summary>
        /// Hands the ownership contexts of the device's I/O owned in the domain to each ownership
        /// macro parameter, so the macro owns, takes or releases those I/O.
        /// </summary>
        private static void AddOwnershipDomain<T>(T context, DomainId domainId, DeviceParameterId[] parameterIds)
            where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            var ownershipContexts = context.DanteDeviceIO
                .Where(deviceIO => deviceIO.OwnershipDomainId == domainId)
                .OfType<IOwnable>()
                .Select(ownable => ownable.OwnershipContext)
                .ToArray();
            foreach (var parameterId in parameterIds)
                context.GetDeviceParameter<OwnershipMacroDeviceParameter>(parameterId)?.RegisterOwnershipContexts(ownershipContexts);
        }
    }
}
