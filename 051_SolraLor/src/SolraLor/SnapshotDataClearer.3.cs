/*
 * Clears snapshotted data by deregistering the addresses that SnapshottedAddressesCollector picks
 * and then calling GlobalTagsRegistry.FormatVector.
 */
namespace SolraLor {
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.CoreComponentsImporter;
    using PRIRORA.SolraLor.Snapshotting;
    internal sealed class SnapshotDataClearer {
        private readonly SnapshottedAddressesCollector addressesCollector;
        internal SnapshotDataClearer() {
            addressesCollector = new SnapshottedAddressesCollector();
        }
        public void Clear() {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");
            // ToArray copies the address set before Deregister runs, and deregistration happens
            // before FormatVector.
            DomainsManager.Deregister(addressesCollector.AddressesToClear.ToArray());
            GlobalTagsRegistry.FormatVector();
        }
    }
}
