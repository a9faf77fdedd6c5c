/*
 * Supplies one node filter that accepts a network node only when it is a Device whose model ID
 * equals an entry of ModelIds.All.
 */
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace A16_D16.Update
{
    /// <remarks>
    /// Allows app to discover devices to update.
    /// </remarks>
    internal sealed class DeviceNodeFilterProvider : IProvidesNodeFilters
    {
        public DeviceNodeFilterProvider()
        {
        }

        public NodeFilter[] Filters => new[] { new NodeFilter(IsSupportedDevice) };

        private bool IsSupportedDevice(NetworkNode node)
        {
            var modelId = (node as Device)?.ModelId;

            // A non-Device node or a null model ID yields false before any comparison.
            return modelId != null && ModelIds.All.Any(id => ((ByteArrayId)id).Equals((ByteArrayId)modelId));
        }
    }
}
