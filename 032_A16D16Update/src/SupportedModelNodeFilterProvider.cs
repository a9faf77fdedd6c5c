using PRIRORA.TempestDante;

using System.Linq;

using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;

namespace A16_D16.Update
{
    /// <summary>
    /// Accepts only network nodes that are devices whose model ID matches one of
    /// ModelIds.All; any other node is rejected.
    /// </summary>
    internal sealed class SupportedModelNodeFilterProvider : IProvidesNodeFilters
    {
        public NodeFilter[] Filters
        {
            get { return new[] { new NodeFilter(IsSupportedDevice) }; }
        }

        private bool IsSupportedDevice(NetworkNode node)
        {
            // Non-device nodes give a null model ID here, so the null check below rejects them.
            Id64 modelId = (node as Device)?.ModelId;

            return modelId != null
                && ModelIds.All.Any(id => id.Equals(modelId));
        }
    }
}
