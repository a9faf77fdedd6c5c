using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor {
    /// <summary>
    /// For loading snapshotted SolraLor domain data.
    /// </summary>
    internal sealed class SnapshotDataLoader {
        private RegistrySetDriveConverter snapshotResolver;

        public SnapshotDataLoader() { }

        /// <summary>
        /// Loads a snapshot (this will resolve snapshotted data with the current state).
        /// </summary>
        public bool Load(Snapshot snapshot) {
            Snapshotter.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

            // A snapshot that was pre-configured earlier is reused; the snapshot passed here is
            // then ignored.
            if (snapshotResolver == null) PreConfigure(snapshot);
            snapshotResolver.SortVector();
            snapshotResolver = null;
            return true;
        }

        /// <summary>
        /// Pre-configures from a snapshot (this will resolve snapshotted data with the current state).
        /// </summary>
        public bool PreConfigure(Snapshot snapshot) {
            Snapshotter.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            // Replaces any earlier resolver, so a later Load uses this snapshot.
            snapshotResolver = new RegistrySetDriveConverter(snapshot, Singleton<HostsResolver>.Instance);
            snapshotResolver.DisposeGroup();
            return true;
        }
    }
}
