using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Clears snapshotted SolraLor data: deregisters the collected addresses, clears the global tags
    /// and the label associations.
    /// </summary>
    internal sealed class SnapshotDataClearer
    {
        private readonly DeregistrationAddressCollector addressCollector;

        internal SnapshotDataClearer()
        {
            addressCollector = new DeregistrationAddressCollector();
        }

        /// <summary>
        /// Clears ALL SolraLor and snapshotted data.
        /// </summary>
        public void Clear()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");
            // The collected addresses are computed at this moment, so hosts that come online
            // before the call are kept.
            DomainsManager.Deregister(addressCollector.Addresses.ToArray());
            // Global tags and label associations are cleared only after deregistration has
            // returned.
            GlobalTagsRegistry.CloseBookmark();
            LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}
