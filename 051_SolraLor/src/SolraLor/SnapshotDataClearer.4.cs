/*
 * Removes loaded SolraLor state. It deregisters the domains at the addresses chosen by
 * ClearableAddressesProvider, then calls GlobalTagsRegistry.ListDeployment and clears label
 * associations. The provider is created once per clearer, so its excluded addresses are fixed at
 * construction.
 */
namespace SolraLor
{
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.SolraLor.Snapshotting;

    internal sealed class SnapshotDataClearer
    {
        private readonly ClearableAddressesProvider addressesProvider;

        internal SnapshotDataClearer()
        {
            this.addressesProvider = new ClearableAddressesProvider();
        }

        public void Clear()
        {
            global::PRIRORA.SolraLor.Snapshotting.Snapshotter.Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Clearing snapshotted SolraLor data.");
            global::PRIRORA.SolraLor.CoreComponentsImporter.DomainsManager.Deregister(
                this.addressesProvider.AddressesToClear.ToArray());
            global::PRIRORA.SolraLor.CoreComponentsImporter.GlobalTagsRegistry.ListDeployment();
            global::PRIRORA.SolraLor.Labelling.LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}
