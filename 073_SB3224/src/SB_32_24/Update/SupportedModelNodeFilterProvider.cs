/*
 * Supplies one node filter that passes only browsed nodes that are Dante devices whose model ID
 * matches one of the supported model IDs.
 */
using System.Linq;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace SB_32_24.Update
{
    internal sealed class SupportedModelNodeFilterProvider : IProvidesNodeFilters
    {
        public SupportedModelNodeFilterProvider()
        {
        }

        public NodeFilter[] Filters => new[] { new NodeFilter(IsSupportedModel) };

        bool IsSupportedModel(DanteFacade.Browsing.NetworkNode node)
        {
            var device = node as DanteFacade.Browsing.Device;
            DanteFacade.Id64 modelId = device != null ? device.ModelId : null;

            // Nodes that are not devices get a null model ID and are rejected before any
            // comparison, and both IDs are cast to ByteArrayId before Equals.
            return (DanteFacade.ByteArrayId)modelId != null
                   && PRIRORA.SB_32_24.Update.ModelIdsProvider.SupportedModelIds
                                       .Any(supportedId => ((DanteFacade.ByteArrayId)supportedId).Equals((DanteFacade.ByteArrayId)modelId));
        }
    }
}
