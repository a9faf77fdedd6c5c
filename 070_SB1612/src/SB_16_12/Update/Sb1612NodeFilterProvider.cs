/*
 * Supplies a single network-node filter that accepts a node only when it is a device whose model
 * id matches a supported id.
 */
using System;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;
using PRIRORA.SB_16_12.Update;

namespace SB_16_12.Update
{
    sealed class Sb1612NodeFilterProvider : IProvidesNodeFilters
    {
        public Sb1612NodeFilterProvider()
        {
        }

        public NodeFilter[] Filters
        {
            get
            {
                // A new array with a new filter is built on each read of the property.
                return new NodeFilter[]
                {
                    new NodeFilter(IsSupportedDevice)
                };
            }
        }

        private bool IsSupportedDevice(NetworkNode networkNode)
        {
            // The as-cast gives null for nodes that are not Device instances, so the null check
            // below rejects those as well as devices without a model id.
            var modelId = (networkNode as Device)?.ModelId;

            return modelId != null
                && ModelIdsProvider.SupportedModelIds.Any(id => id.Equals(modelId));
        }
    }
}
