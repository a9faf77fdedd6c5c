/*
 * Supplies one node filter that accepts a network node only when it is a Device whose model ID
 * appears in SupportedModels.
 */
using System;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace A32.Update
{
    internal sealed class SupportedModelNodeFilterProvider : IProvidesNodeFilters
    {
        public SupportedModelNodeFilterProvider()
        {
        }

        public NodeFilter[] Filters
        {
            get
            {
                // Builds a new array on each read.
                return new NodeFilter[]
                {
                    new NodeFilter(IsSupportedDevice)
                };
            }
        }

        private bool IsSupportedDevice(NetworkNode node)
        {
            // Gives null when the node is not a Device or reports no model ID.
            Id64 modelId = (node as Device)?.ModelId;
            // A null ID returns false before the supported list is searched; otherwise any
            // matching entry accepts the node.
            return modelId != null && SupportedModels.ModelIds.Any(delegate(Id64 supportedId)
            {
                return supportedId.Equals(modelId);
            });
        }
    }
}
