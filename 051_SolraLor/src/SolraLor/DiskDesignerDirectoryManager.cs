namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;
    using System.Diagnostics;

    /// <summary>
    /// Responsible for initiating the preconfiguration, followed by the commit.
    /// </summary>
    internal sealed class DiskDesignerDirectoryManager
    {
        private EditorStreamDirectoryManager snapshotReplacer;

        /// <summary>
        /// Replaces the current data with the specified snapshot, pre-configuring from it first if that has not been done.
        /// </summary>
        /// <param name="snapshot">The Snapshot Object to replace the snapshot.</param>
        /// <returns>True</returns>
        public bool ReplaceDomain(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

            // A replacer from an earlier ConnectToolbox is used once, even if a different snapshot
            // is passed; otherwise one is built from this snapshot.
            if (this.snapshotReplacer == null)
            {
                this.ConnectToolbox(snapshot);
            }

            // This always follows pre-configuration, so the replacer exists here whichever branch
            // ran.
            this.snapshotReplacer.DisconnectEditor();
            this.snapshotReplacer = null;
            return true;
        }

        /// <summary>
        /// Creates the replacer for the specified snapshot and pre-configures it.
        /// </summary>
        /// <param name="snapshot">The Snapshot.Snapshot to read in.</param>
        /// <returns>True</returns>
        public bool ConnectToolbox(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");

            // Calling ConnectToolbox again discards the previous replacer and pre-configures from
            // the new snapshot.
            this.snapshotReplacer = new EditorStreamDirectoryManager(snapshot, Singleton<HostsResolver>.Instance);

            this.snapshotReplacer.BatchBuildServer();

            return true;
        }
    }
}
