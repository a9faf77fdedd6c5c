/*
 * Gives the network browser one node filter. The filter admits only devices whose model id equals
 * one of SupportedModels.ModelIds.
 */
using System;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace D64.Update
{
    internal sealed class NodeFilterProvider : IProvidesNodeFilters
    {
        public NodeFilterProvider()
        {
        }

        public NodeFilter[] Filters
        {
            get
            {
                // A new array is built on each read, so callers cannot alter a shared instance.
                NodeFilter[] filters =
                {
                    new NodeFilter(IsSupportedDevice)
                };

                return filters;
            }
        }

        private bool IsSupportedDevice(NetworkNode node)
        {
            var device = node as Device;
            // The null-conditional yields null for nodes that are not a Device, and a null model
            // id makes the node fail the filter.
            Id64 modelId = device?.ModelId;

            return modelId != null &&
                SupportedModels.ModelIds.Any(id => id.Equals(modelId));
        }
    }
}
