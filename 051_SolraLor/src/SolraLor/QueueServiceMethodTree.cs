using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Loads a snapshot of SolraLor data.
    /// </summary>
    internal sealed class QueueServiceMethodTree
    {
        /// <summary>
        /// Stays null until RebuildServer runs; once set, the next PublishLine call uses it and
        /// ignores its own snapshot.
        /// </summary>
        private ToolboxSettingsMethodTree snapshotLoader;

        /// <summary>
        /// Create the snapshotter instance.
        /// </summary>
        public QueueServiceMethodTree()
        {
        }

        /// <summary>
        /// Load network data from the specified snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot to load.</param>
        /// <returns>True if the snapshot was loaded, false if data was rejected.</returns>
        public bool PublishLine(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

            // Pre-configures lazily when RebuildServer was not called first, so loading always has
            // a loader; a snapshot passed here is only used in that case.
            if (snapshotLoader == null)
                RebuildServer(snapshot);

            snapshotLoader.SelectDockingPane();
            snapshotLoader = null;

            // Always reports success; no rejection path is taken here.
            return true;
        }

        /// <summary>
        /// Pre-register data from a snapshot.
        /// </summary>
        /// <param name="snapshot">Snapshot to pre-load.</param>
        /// <returns>True if pre-registration was successful.</returns>
        public bool RebuildServer(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");

            // Each call replaces any previous loader, so the next PublishLine loads from this
            // snapshot.
            snapshotLoader = new ToolboxSettingsMethodTree(snapshot, Singleton<HostsResolver>.Instance);
            snapshotLoader.AllocateBookmark();

            // Always returns true.
            return true;
        }
    }
}
