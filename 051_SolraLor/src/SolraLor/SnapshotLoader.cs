using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class SnapshotLoader
    {
        private FileManagerEditorSerializer fileManager;
        public SnapshotLoader()
        {
        }

        /// <summary>
        /// Loads snapshotted SolraLor data, pre-configuring from the snapshot first if that has not been done yet.
        /// </summary>
        /// <param name="snapshot">Snapshot to load.</param>
        /// <returns>true.</returns>
        public bool Load(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                        0, "Loading snapshotted SolraLor data.");

            // Load pre-configures only when no file manager exists yet; a file manager from an
            // earlier Preconfigure is used once and the snapshot passed in is ignored.
            if (fileManager == null)
            {
                Preconfigure(snapshot);
            }
            fileManager.LoadMenu();
            fileManager = null;

            return true;
        }

        /// <summary>
        /// Prefetch.
        /// </summary>
        /// <param name="snapshot">Snapshot to pre-configure from.</param>
        public bool Preconfigure(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");

            // Each call replaces the file manager, so calling Preconfigure again rebuilds it from
            // the new snapshot.
            fileManager = new FileManagerEditorSerializer(snapshot, Singleton<HostsResolver>.Instance);
            fileManager.GenerateAssembly();

            return true;
        }
    }
}
