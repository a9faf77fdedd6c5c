/*
 * Supplies one node filter that admits only devices whose model id is in the shared supported
 * list; each read of Filters builds a new one-element array.
 */
using System;
using System.Linq;

using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;
using PRIRORA.PatchR.Update;
using DanteFacade;
using DanteFacade.Browsing;

namespace PatchR.Update
{
    internal sealed class WindowQueue: IProvidesNodeFilters
    {
        public WindowQueue()
        {
            
        }

        public NodeFilter[] Filters
        {
            get
            {
                NodeFilter nodeFilter = new NodeFilter(this.IsSupportedDevice);

                return ( new NodeFilter[] { nodeFilter } );
            }
        }

        private bool IsSupportedDevice(NetworkNode networkNode)
        {
            // Check the Device argument
            Device device = networkNode as Device;

            Id64 modelId = device?.ModelId;

            // A node that is not a Device, or has no model id, gives null here and is rejected
            // before the list is searched.
            bool isSupported = (modelId != null) && ModelIdsProvider.SupportedModelIds.Any(supportedModelId => supportedModelId.Equals(modelId));

            return (isSupported);
        }
    }
}
