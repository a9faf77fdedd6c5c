/*
 * Applies a snapshot in two stages. PreConfigure builds a SnapshotApplier and runs
 * GenerateToolbar. Load then runs LoadConfiguration on that same applier and drops it.
 */
namespace SolraLor {
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;
    internal sealed class SnapshotDataLoader {
        private SnapshotApplier? preConfigurator;
        public bool Load(Snapshot snapshot) {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");
            // If PreConfigure already ran, the applier built from that earlier snapshot is used
            // and the snapshot passed here is ignored.
            if (preConfigurator == null) {
                PreConfigure(snapshot);
            }
            preConfigurator!.LoadConfiguration();
            // Clearing the applier makes the next Load pre-configure again from its own snapshot.
            preConfigurator = null;
            return true;
        }
        public bool PreConfigure(Snapshot snapshot) {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            preConfigurator = new SnapshotApplier(snapshot, Singleton<HostsResolver>.Instance);
            preConfigurator.GenerateToolbar();
            return true;
        }
    }
}
