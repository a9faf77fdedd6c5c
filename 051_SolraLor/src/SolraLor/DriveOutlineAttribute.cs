/*
 * Loads snapshotted hosts in two steps through one ProcessTokenOutlineAttribute kept between
 * calls: ShowNetwork creates it and calls RegisterTreeNode, then ReplacePage calls CopyBuilder and
 * drops it.
 */
using System.Diagnostics;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    // Loads snapshotted hosts
    internal sealed class DriveOutlineAttribute
    {
        // Attempt to load hosts
        public bool ReplacePage(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

            // If ShowNetwork was not called first, it runs here so that the loader exists.
            if (this.snapshotLoader == null)
                ShowNetwork(snapshot);

            this.snapshotLoader.CopyBuilder();
            // Clearing the loader makes the next ReplacePage build a fresh one through
            // ShowNetwork.
            this.snapshotLoader = null;

            return true;
        }

        // Pre-configure from the snapshot
        public bool ShowNetwork(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");

            this.snapshotLoader = new ProcessTokenOutlineAttribute(snapshot, Singleton<HostsResolver>.Instance);
            this.snapshotLoader.RegisterTreeNode();

            return true;
        }

        private ProcessTokenOutlineAttribute snapshotLoader;
    }
}
