using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.Utils;

namespace SolraLor
{
    /// <summary>
    /// Base for network managers whose domains, connections, hosts and snapshots are supplied by derived classes.
    /// </summary>
    internal abstract class ControlQueue : IManagesNetwork, ISnapshotable<Snapshot>, IHasMutableData
    {
        /// <summary>
        /// Gets the local name.
        /// </summary>
        /// <value>
        /// The name of the local node.
        /// </value>
        /// <exception cref="System.NotSupportedException"></exception>
        public string LocalName
        {
            // Unlike LocalID, the local name is unsupported, so code showing node names must catch
            // NotSupportedException or avoid this property.
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets the local identifier.
        /// </summary>
        /// <value>
        /// The local identifier.
        /// </value>
        public abstract HostID LocalID{ get; }

        /// <summary>
        /// Domains, connections and hosts must be supplied by derived classes, which may return
        /// managers such as the bases above that throw on most calls.
        /// </summary>
        public abstract IManagesDomains Domains{ get; }

        public abstract IManagesConnections Connections{ get; }

        public abstract IManagesHosts Hosts{ get; }

        /// <summary>
        /// Implemented explicitly, so it is only reachable through an IManagesNetwork reference,
        /// and it always throws.
        /// </summary>
        IManagesPermissions IManagesNetwork.Permissions
        {
            get { throw new NotSupportedException(); }
        }
        
        #region Expansion

        /// <summary>
        /// Gets or sets a value indicating whether this instance has unsaved changes.
        /// </summary>
        public abstract bool DataChanged { get; set; }

        /// <summary>
        /// Resets the data changed.
        /// </summary>
        public abstract void ResetDataChanged();

        public abstract Snapshot CurrentSnapshot { get; }

        /// <summary>
        /// Snapshot loading is abstract here, whereas SolutionTable always refuses it.
        /// </summary>
        public abstract bool LoadSnapshot(Snapshot snapshot);

        public abstract void ClearSnapshotableData();

        #endregion

    }
}
