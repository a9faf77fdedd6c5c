/*
 * Abstract IManagesNetwork base: subclasses provide the local ID, the domain, connection and host
 * managers, change tracking, and saving, loading and clearing snapshots.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Permissions;

namespace SolraLor
{
    internal abstract class VectorConverter : IManagesNetwork
    {
        /// <summary>
        /// Every read throws NotSupportedException, so this base gives no local name.
        /// </summary>
        public string LocalName { get { throw new NotSupportedException(); } }

        public abstract HostID LocalID { get; }

        /// <summary>
        /// Explicit implementation, reachable only through an IManagesNetwork reference, and every
        /// read throws NotImplementedException.
        /// </summary>
        IManagesPermissions IManagesNetwork.Permissions { get { throw new NotImplementedException(); } }

        public abstract PRIRORA.SolraLor.Domains.IManagesDomains Domains { get; }

        public abstract IManagesConnections Connections { get; }

        public abstract IManagesHosts Hosts { get; }

        public abstract bool DataChanged { get; set; }

        public abstract void ResetDataChanged();

        public abstract Snapshot CurrentSnapshot { get; }

        public abstract bool LoadSnapshot(Snapshot snapshot);

        public abstract void ClearSnapshotableData();
    }
}
