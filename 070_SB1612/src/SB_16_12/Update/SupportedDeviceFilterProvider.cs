/*
 * Gives the update server a single node filter. The filter admits only devices whose model ID
 * appears in the shared supported-model list.
 */
namespace SB_16_12.Update
{
    using Filters = PRIRORA.DanteUpdateServer.IProvidesNodeFilters;

    internal sealed class SupportedDeviceFilterProvider : Filters
    {
        public SupportedDeviceFilterProvider()
        {
        }

        public PRIRORA.TempestDante.NodeFilter[] Filters
        {
            get
            {
                // Builds a new array and filter on every read.
                return new[] { new PRIRORA.TempestDante.NodeFilter(IsSupportedDevice) };
            }
        }

        private bool IsSupportedDevice(DanteFacade.Browsing.NetworkNode node)
        {
            // A node that is not a Device, or a device without a model ID, yields null here.
            DanteFacade.Id64 modelId = (node as DanteFacade.Browsing.Device)?.ModelId;
            // A null ID rejects the node before the list is searched; otherwise IDs are compared
            // through ByteArrayId equality.
            return (DanteFacade.ByteArrayId)modelId != (DanteFacade.ByteArrayId)null &&
                System.Linq.Enumerable.Any(PRIRORA.SB_16_12.Update.ModelIdsProvider.SupportedModelIds,
                    supportedId => ((DanteFacade.ByteArrayId)supportedId).Equals((DanteFacade.ByteArrayId)modelId));
        }
    }
}
