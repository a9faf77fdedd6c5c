/*
 * Loads snapshot data in two steps. PreConfigure builds a configurer from the snapshot and the
 * HostsResolver singleton and calls CopyActivity on it; Load then calls FormatPciture and discards
 * the configurer. If Load runs without a preceding PreConfigure, it performs that step first, so
 * each Load consumes exactly one configurer.
 */
namespace SolraLor
{
    using System.Diagnostics;
    using PRIRORA.SolraLor.Snapshotting;

    internal sealed class SnapshotDataLoader
    {
        private ConnectionOptionsPluginEventArgs configurer;

        public SnapshotDataLoader()
        {
        }

        public bool Load(global::PRIRORA.SolraLor.Snapshot snapshot)
        {
            global::PRIRORA.SolraLor.Snapshotting.Snapshotter.Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Loading snapshotted SolraLor data.");
            // If PreConfigure already ran, its configurer is used, and the snapshot passed to this
            // call is not read.
            if (this.configurer == null)
            {
                this.PreConfigure(snapshot);
            }

            this.configurer.FormatPciture();
            // Clearing the field makes the next Load run PreConfigure again unless a caller does
            // so first.
            this.configurer = null;
            return true;
        }

        public bool PreConfigure(global::PRIRORA.SolraLor.Snapshot snapshot)
        {
            global::PRIRORA.SolraLor.Snapshotting.Snapshotter.Trace.TraceEvent(
                TraceEventType.Information,
                0,
                "Pre-configuring from SolraLor data.");
            this.configurer = new ConnectionOptionsPluginEventArgs(snapshot, global::PRIRORA.UtilsLib.Singleton<global::PRIRORA.SolraLor.Snapshotting.HostsResolver>.Instance);
            this.configurer.CopyActivity();
            // Both methods return true on every path; a failure can only surface as an exception.
            return true;
        }
    }
}
