using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using System.Security.Cryptography;
using PRIRORA.UtilsLib.Serialization;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// A class used to create or restore SolraLor data snapshots.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared), Export]
    internal sealed class DeploymentDesignerMemoryResolver
    {
        private DiskOptionsMemoryResolver snapshotRestorer;

        // Imported types..
        [Import] private PageTreeMemoryResolver netManagers;
        [Import] private HostsResolver hostsResolver;
        [Import] private IconResolverMemoryResolver hostsMaintainer;

        public DeploymentDesignerMemoryResolver()
        {
        }

       /// <summary>
       ///  Applies SolraLor data restoration from snapshot, pre-configuring from it first if that was not done yet.
       /// </summary>
       /// <returns>Always true.</returns>
        public bool CheckPath(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");
            // A restore with no prior pre-configuration builds the restorer from this snapshot. A
            // restorer from an earlier ExtractComponent is used once and the snapshot is ignored.
            if (this.snapshotRestorer == null) ExtractComponent(snapshot); // Initial first state resolvement..
            // Restoration needs the state prepared by ExtractComponent, so that step must have run
            // on this instance first.
            this.snapshotRestorer.CheckPath(netManagers, hostsMaintainer); // Settle restoration would resume..
            this.snapshotRestorer = null;
            return true;
        }

        /// <summary>
        /// Invokes an SolraLor hosts pre-resolvements so they can be resumed later on.
        /// </summary>
        public bool ExtractComponent(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            // Replaces any earlier restorer, so a later CheckPath restores from this snapshot.
            this.snapshotRestorer = new DiskOptionsMemoryResolver(snapshot, hostsResolver);
            this.snapshotRestorer.ExtractComponent(netManagers, hostsMaintainer); // Settle resolvement..
            return true;
        }

    }
}
