/*
 * Supplies one node filter that keeps only network nodes which are devices whose model id matches
 * an entry in SupportedModels.ModelIds.
 */
using System;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace A32.Update
{
    internal sealed class DeviceNodeFilterProvider : IProvidesNodeFilters
    {
        public NodeFilter[] Filters => new NodeFilter[] { new NodeFilter(this.IsSupportedDevice) };

        private bool IsSupportedDevice(NetworkNode node)
        {
            Id64 modelId = (node as Device)?.ModelId;
            // A model id equal to the default ByteArrayId is rejected before the supported list is
            // searched.
            return (ByteArrayId)modelId != default(ByteArrayId) && SupportedModels.ModelIds.Any(supportedId => supportedId.Equals(modelId));
        }
    }
}
