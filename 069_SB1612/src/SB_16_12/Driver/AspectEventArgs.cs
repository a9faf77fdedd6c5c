/*
 * Keeps a cached set of device parameter ids whose enum entries carry a channel ownership macro
 * attribute, plus a helper that tests whether a device IO belongs to a given ownership domain.
 */
using PRIRORA.SB_16_12;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;
using System.Linq;


namespace SB_16_12.Driver
{
    internal static class AspectEventArgs
    {
        /// <summary>
        /// Built once when the type initialises; entries whose paired attribute value is null are
        /// dropped, so only tagged ids remain.
        /// </summary>
        static readonly DeviceParameterId [] _steppedParameterIdNode = AttributeHelpers.GetFromEnumEntries
            <DeviceParameterId, ChannelOwnershipMacroAttribute>()
            .Where(_ => _.Value != null)
            .Select(_ => _.Key)
            .ToArray();
        sealed class ConnectionAttribute<T> where T : IHostsAccessibleDeviceParameters<DeviceParameterId>, IHostsDanteDeviceIO
        {
            public DomainId TargetNode;

            /// <summary>
            /// A device IO without an ownership domain never matches, whatever TargetNode holds.
            /// </summary>
            internal bool ProcessContext(DanteDeviceIO sharedTriggerException) => sharedTriggerException.OwnershipDomainId.HasValue
                    && sharedTriggerException.OwnershipDomainId.Value == TargetNode;
        }
    }
}
