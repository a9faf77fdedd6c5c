/*
 * Limits the network browser to devices whose model identifier is among the supported models. The
 * single filter delegate casts each node to a device and reads its model id. It compares that id
 * against the supported list.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace A16_D16.Update
{
    [Export(typeof(IProvidesNodeFilters))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class SupportedDeviceNodeFilterProvider : IProvidesNodeFilters
    {
        
        public SupportedDeviceNodeFilterProvider()
        {
        }

         
        public NodeFilter[] Filters
        {
            get
            {
                // A new array and delegate are built on each read, but they always wrap the same
                // check.
                return new[]
                {
                    new NodeFilter(this.IsSupportedDevice)
                };
            }
        }

          
        /// <summary>
        /// Any node that is not a device yields a null model id, and so does a device without one.
        /// Either case is rejected before the list is searched.
        /// </summary>
        private bool IsSupportedDevice(NetworkNode node)
        {
            var matcher = new ModelIdMatcher
            {
                modelId = (node as Device)?.ModelId
            };

            return matcher.modelId != null
                   && SupportedModels.ModelIds.Any(matcher.Matches);
        }

        
        /// <summary>
        /// Keeps the node's id in a field so its equality test can be passed straight to the list
        /// search.
        /// </summary>
        private sealed class ModelIdMatcher
        {
            public DanteFacade.Id64 modelId;

  
            internal bool Matches(DanteFacade.Id64 candidate)
            {
                // Calls Equals on the supported id with the node's id as the argument.
                return candidate.Equals(this.modelId);
            }
        }
    }
}
