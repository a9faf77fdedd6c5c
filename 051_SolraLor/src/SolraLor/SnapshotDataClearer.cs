/*
 * Removes snapshottable data. It deregisters every non-online host address outside the preserved
 * set, plus all sub-host addresses, then calls the tags registry's DeployCommand and clears label
 * associations.
 */
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor {
    /// <summary>
    /// For clearing snapshottable data.
    /// </summary>
    internal sealed class SnapshotDataClearer {
        private readonly SnapshottableAddresses snapshottableAddresses;

        internal SnapshotDataClearer() {
            snapshottableAddresses = new SnapshottableAddresses();
        }

        public void Clear() {
            Snapshotter.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

            // The preserved addresses were captured when SnapshottableAddresses was constructed,
            // with this clearer.
            CoreComponentsImporter.DomainsManager.Deregister(snapshottableAddresses.AddressesToClear.ToArray());
            CoreComponentsImporter.GlobalTagsRegistry.DeployCommand();
            LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}
