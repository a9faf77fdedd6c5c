/*
 * Gives the update server one node filter that accepts a network node only when it is a Device
 * whose model id equals one of the ids from ModelIdsProvider.
 */
using System;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;
using PRIRORA.SB_32_24.Update;

namespace SB_32_24.Update
{
    internal sealed class NodeFilterProvider : IProvidesNodeFilters
    {
        #region IProvidesNodeFilters implementation

        public NodeFilter[] Filters
        {
            get
            {
                // Builds a new array and filter on every read of the property.
                return new[]
                {
                    new NodeFilter(IsSupportedDevice)
                };
            }
        }

        #endregion

        #region Private methods

        private bool IsSupportedDevice(NetworkNode node)
        {
            // Nodes that are not a Device, and devices with a null model id, are rejected before
            // any comparison.
            var device = node as Device;
            Id64 modelId = device?.ModelId;
            if (modelId == null) return false;
            return ModelIdsProvider.SupportedModelIds.Any(MatchesModelId);

            // Local function capturing modelId; Any stops at the first match.
            bool MatchesModelId(Id64 supportedModelId)
            {
                return supportedModelId.Equals(modelId);
            }
        }

        #endregion
    }
}
