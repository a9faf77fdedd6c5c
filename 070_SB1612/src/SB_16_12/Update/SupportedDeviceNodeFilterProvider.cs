/*
 * Gives the update server a single node filter that keeps only browsed devices whose model ID is
 * among the supported model IDs.
 */
using PRIRORA.DanteUpdateServer;
using PRIRORA.SB_16_12.Update;
using PRIRORA.TempestDante;
using System;
using System.Linq;

namespace SB_16_12.Update
{
    internal sealed class SupportedDeviceNodeFilterProvider : IProvidesNodeFilters
    {
        public SupportedDeviceNodeFilterProvider()
        {
        }

        public NodeFilter[] Filters => new NodeFilter[1] { new NodeFilter(IsSupportedDevice) };

        private bool IsSupportedDevice(DanteFacade.Browsing.NetworkNode node)
        {
            var d = node as DanteFacade.Browsing.Device;
            var modelId = d?.ModelId;
            // Nodes that are not devices, and devices with no model ID, fail the null check first.
            // The others match when their model ID equals any supported ID under byte-array ID
            // equality.
            return (DanteFacade.ByteArrayId)modelId != null && Enumerable.Any<DanteFacade.Id64>(ModelIdsProvider.SupportedModelIds, new Func<DanteFacade.Id64, bool>(id => ((DanteFacade.ByteArrayId)id).Equals((DanteFacade.ByteArrayId)modelId)));
        }
    }
}
