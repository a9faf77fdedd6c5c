/*
 * Removes snapshotted SolraLor state in three steps. It deregisters the addresses the collector
 * gathers afresh on each call, which are the non-online hosts outside its exclusions plus the
 * subhosts on the dispose line. It then opens the global tags registry and clears every label
 * association.
 */
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
	internal sealed class SnapshottedDataClearer
	{
		private readonly SnapshottedAddressesCollector addressesCollector;

		// Construction and destruction

		internal SnapshottedDataClearer()
		{
			this.addressesCollector = new SnapshottedAddressesCollector();
		}

		// Public members

		public void Clear()
		{
			Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

			CoreComponentsImporter.DomainsManager.Deregister(this.addressesCollector.Addresses.ToArray());

			CoreComponentsImporter.GlobalTagsRegistry.OpenAssembly();
			LabellingManager.Instance.ClearLabelAssociations();
		}
	}
}
