/*
 * Loads snapshotted data in two phases that share the resolver field. ChangeMemory creates a
 * DirectoryEventArgsSymbolSite from the snapshot and the HostsResolver singleton, then calls
 * DisposeFunction. SaveStream reuses that resolver, or runs ChangeMemory first when there is none,
 * then calls DisconnectBitmap and clears the field. Both methods always return true.
 */
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;


namespace SolraLor
{
    internal sealed class TreeNodeContextSymbolSite
    {
        private DirectoryEventArgsSymbolSite resolver;


        public TreeNodeContextSymbolSite()
        {
        }

        public bool SaveStream(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(
                System.Diagnostics.TraceEventType.Information,
                0,
                "Loading snapshotted SolraLor data.");

            // A resolver left by an earlier ChangeMemory call is used as it is, even if it was
            // built from a different snapshot.
            if (this.resolver == null)
            {
                ChangeMemory(snapshot);
            }

            this.resolver.DisconnectBitmap();
            // Clearing the field makes the next load build a new resolver.
            this.resolver = null;

            return true;
        }

        public bool ChangeMemory(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(
                System.Diagnostics.TraceEventType.Information,
                0,
                "Pre-configuring from SolraLor data.");

            this.resolver = new DirectoryEventArgsSymbolSite(
                snapshot,
                Singleton<HostsResolver>.Instance);

            this.resolver.DisposeFunction();

            return true;
        }
    }
}
