using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// A snapshot-based pre and post data-loading callback provider.
    /// </summary>
    internal sealed class DataStorageSnapshotLoader 
    {
        /// <summary>
        /// Helper object that applies the snapshot; created when pre-loading.
        /// </summary>
        private AddinDictionaryPaneEditor hostsRestorer;

        /// <summary>
        /// No action construction.
        /// </summary>
        public DataStorageSnapshotLoader()
        {
        }

        /// <summary>
        /// A callback that is to be invoked after snapshotted data has been loaded to post-configure
        /// the SolraLor based on snapshotted data.
        /// </summary>
        /// <param name="snapshot">the snapshot that was just loaded</param>
        /// <returns>always true.</returns>
        public bool PostLoad(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");
            // If PostLoad runs without a prior PreLoad, the restorer is built from this snapshot
            // here so the next line never sees a null field.
            if (this.hostsRestorer == null)
            {
                PreLoad(snapshot);
            }
            // A restorer left by an earlier PreLoad is reused even if this snapshot differs from
            // the one it was built from.
            this.hostsRestorer.DeployDeployment();
            this.hostsRestorer = null;
            return true;
        }

        /// <summary>
        /// A callback that is to be invoked just before snapshotted data is restored to 
        /// pre-configure the SolraLor based on snapshotted data.
        /// </summary>
        /// <param name="snapshot">the snapshot that will be loaded</param>
        /// <returns>always true.</returns>
        public bool PreLoad(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            // Each PreLoad replaces the previous restorer, so only the latest snapshot is applied
            // in PostLoad.
            this.hostsRestorer = new AddinDictionaryPaneEditor(snapshot, Singleton<HostsResolver>.Instance);
            this.hostsRestorer.OpenSolution();
            return true;
        }
    }
}
