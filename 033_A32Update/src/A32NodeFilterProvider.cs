/*
 * Supplies a single node filter that accepts a network node only when it is a Device whose model
 * ID equals one of the A32 supported model IDs.
 */
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.DanteUpdateServer;
using PRIRORA.TempestDante;

namespace A32.Update
{
    internal sealed class A32NodeFilterProvider : IProvidesNodeFilters
    {
        /// <summary>
        /// A new one-element array is built on every access.
        /// </summary>
        public NodeFilter[] Filters => new[]
        {
            new NodeFilter(IsSupportedDevice)
        };

        private bool IsSupportedDevice(NetworkNode node)
        {
            ModelMatcher modelMatcher
                = new ModelMatcher
                {
                    modelId = (node as Device)?.ModelId
                };
            // A node that is not a Device yields a null model ID and is rejected here, before any
            // comparison runs.
            return modelMatcher.modelId != null
                && A32ModelIds.SupportedModelIds.Any(modelMatcher.Matches);
        }

        private sealed class ModelMatcher
        {
            public DanteFacade.Id64 modelId;

            internal bool Matches(DanteFacade.Id64 candidate)
            {
                // The comparison calls Equals on the supported ID, with the node's ID as the
                // argument.
                return candidate.Equals(this.modelId);
            }
        }
    }
}
