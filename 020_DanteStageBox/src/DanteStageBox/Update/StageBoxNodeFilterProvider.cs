/*
 * Gives the update server one node filter that accepts a network node only when it is a Device
 * whose model id appears in ModelIdsProvider's list.
 */
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteStageBox.Update;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;
using System;
using System.Linq;

namespace DanteStageBox.Update
{
    internal sealed class StageBoxNodeFilterProvider : IProvidesNodeFilters
    {
        public StageBoxNodeFilterProvider()
        {
        }

        public NodeFilter[] Filters
        {
            get { return new[] { new NodeFilter(IsSupportedDevice) }; }
        }

        bool IsSupportedDevice(NetworkNode node)
        {
            var device = node as Device;
            var modelId = device != null ? device.ModelId : null;
            // A node that is not a Device gets a null model id and is rejected before the list
            // search; both sides are cast to ByteArrayId, so matching uses that type's equality.
            return (ByteArrayId)modelId != (ByteArrayId)null
                && ModelIdsProvider.SupportedModelIds.Any(id => ((ByteArrayId)id).Equals((ByteArrayId)modelId));
        }
    }

    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
