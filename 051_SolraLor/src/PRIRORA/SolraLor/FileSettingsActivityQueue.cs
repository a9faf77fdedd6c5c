using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Restores SolraLor's state from a pre-built snapshot.
    /// </summary>
    internal sealed class FileSettingsActivityQueue
    {
        private ComponentTypeActivityQueue snapshotLoader;

        /// <summary>
        /// Restores SolraLor's state from a pre-built snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot from which SolraLor state will be restored.<br/></param>
        /// <returns>Always <see langword="true"/>.</returns>
        public bool FindStore(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");
            // A loader from an earlier BuildAssistant is used once and the snapshot passed here is
            // then ignored; otherwise one is built from this snapshot.
            if (snapshotLoader == null) BuildAssistant(snapshot);
            snapshotLoader.ConnectEmulator();
            snapshotLoader = null;
            return true;
        }

        /// <summary>
        /// Pre-configures SolraLor from a pre-built snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot from which SolraLor will be pre-configured.</param>
        /// <returns>Always <see langword="true"/>.</returns>
        public bool BuildAssistant(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            // Each call replaces any earlier loader, so the snapshot given here is the one
            // FindStore uses later.
            snapshotLoader = new ComponentTypeActivityQueue(snapshot, Singleton<HostsResolver>.Instance);
            snapshotLoader.JoinCommand();
            return true;
        }
    }
}
