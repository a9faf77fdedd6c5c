namespace PatchR.Update
{
    using System.Linq;

    using DanteFacade;
    using DanteFacade.Browsing;

    using PRIRORA.DanteUpdateServer;
    using PRIRORA.TempestDante;

    /// <summary>
    /// Provides the node filters that select devices of the supported models.
    /// </summary>
    internal sealed class SupportedNodeFilterProvider : IProvidesNodeFilters
    {
        /// <summary>
        /// Gets the node filters.
        /// </summary>
        /// <value>The node filters.</value>
        public NodeFilter[] Filters
        {
            get
            {
                // A new array and filter are built on every read, so callers cannot change a
                // shared instance.
                return new NodeFilter[] { new NodeFilter(IsSupportedDevice) };
            }
        }

        /// <summary>
        /// Determines whether the node is a device of a supported model.
        /// </summary>
        /// <param name="node">The network node.</param>
        /// <returns><c>true</c> if the node is a device of a supported model; otherwise <c>false</c>.</returns>
        private bool IsSupportedDevice(NetworkNode node)
        {
            var device = node as Device;
            Id64 modelId = device != null ? device.ModelId : null;
            // Nodes that are not a Device, or that report no model id, never pass the filter.
            return modelId != null && PRIRORA.PatchR.Update.ModelIdsProvider.SupportedModelIds.Any(id => id.Equals(modelId));
        }
    }
}
