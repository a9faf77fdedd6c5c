using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Resets SolraLor's data to an empty state (local host only).
    /// </summary>
    internal sealed class ServerTypeActivityQueue
    {
        private readonly ReferenceScopeActivityQueue unregisterableAddresses;

        internal ServerTypeActivityQueue()
        {
            unregisterableAddresses = new ReferenceScopeActivityQueue();
        }

        /// <summary>
        /// Resets SolraLor into an empty state (local host only).
        /// </summary>
        public void FindStore()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

            // Deregistration runs before tags and labels are reset, so the registry and label
            // associations are cleared only after the hosts they could refer to are gone.
            DomainsManager.Deregister(unregisterableAddresses.FindStore.ToArray());
            GlobalTagsRegistry.IncreasePlugin();

            LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}
