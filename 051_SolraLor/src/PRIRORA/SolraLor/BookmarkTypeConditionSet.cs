using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.UtilsLib;

using PRIRORA.SolraLor.Snapshotting;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Updates already registered host to match snapshotted host
    /// </summary>
    internal sealed class BookmarkTypeConditionSet : DisposableObject
    {
        internal static readonly TraceSource variableCollectionAndwrapperAvailable = NetManager.wrapperLength;

        /// <summary>
        /// Gets the snapshotted host
        /// </summary>
        private SnapshottedHost snapshottedHost;

        /// <summary>
        /// Gets the address of the snapshotted host's registered host
        /// </summary>
        private Address registeredAddress;

        /// <summary>
        /// Gets the net table
        /// </summary>
        private NetTable netTable;

        /// <summary>
        /// Gets the domains manager
        /// </summary>
        private Domains.DomainsManager domainsManager;

        /// <summary>
        /// The host
        /// </summary>
        private Domains.Host SnapshotHost
        {
            get
            {
                return snapshottedHost.Host;
            }
        }

        /// <summary>
        /// Updates an already registered host to match a snapshotted host
        /// </summary>
        /// <param name="snapshottedHost">Snapshotted host</param>
        /// <param name="netTable">Net table</param>
        /// <param name="domainsManager">Domains manager</param>
        public BookmarkTypeConditionSet(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
        {
            // Both checks guard the constructor: the host must be present and its ID resolved,
            // because RegisteredHost.Address is read just below.
            if (snapshottedHost.Host == null)
                throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
            if (!snapshottedHost.IsResolved)
                throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");

                this.snapshottedHost = snapshottedHost;
                registeredAddress = this.snapshottedHost.RegisteredHost.Address;
                this.netTable = netTable;
                this.domainsManager = domainsManager;
        }
        
        /// <summary>
        /// Update name and aliases of registered host and tool and restore the registered host data from the snapshotted host
        /// </summary>
        public void ConnectProcessAndPublishAssistant()
        {
            // Order is name, aliases, group, then host data; each step is applied to the
            // registered host in turn.
            using (var nodeNameUpdater = new NodeListConditionSet(snapshottedHost, netTable))
                nodeNameUpdater.DisconnectRegistryAndPublishAssistant ();
            UpdateAliases();
            AssignToGroup();
            using (var hostDataLoader = new DockingPaneDictionaryConditionSet(snapshottedHost, domainsManager))
                hostDataLoader.OrderCommandAndPublishAssistant ();
        }

        /// <summary>
        /// Updates registered host with the aliases of the snapshotted host
        /// </summary>
        private void UpdateAliases()
        {
            // Aliases are deep-cloned so the registered host does not share alias objects with the
            // snapshot.
            var aliases = SnapshotHost.Aliases.DeepClones().ToList();
            // When IsNewAlias is set, the snapshot's DeviceID is added as one more alias.
            if (snapshottedHost.IsNewAlias)
                aliases.Add(new Hosts.Alias(SnapshotHost.DeviceID));
            netTable.SetHostAliases(snapshottedHost.RegisteredHostId, aliases.ToArray());
        }

        /// <summary>
        /// Assigns the registered host to the group of the snapshotted host if it has one
        /// </summary>
        private void AssignToGroup()
        {
            GroupingID groupingID = SnapshotHost.GroupingID;
            // A snapshotted host with no group leaves the registered host's group as it is.
            if (groupingID ==  null)
                return;

            domainsManager.AssignToGroup(registeredAddress, groupingID);
        }

        /// <summary>
        /// Disposes of managed resources
        /// </summary>
        /// <param name="canDisposeManagedResources">If <see langword="true"/> managed resources should be disposed</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    domainsManager = null;
                    netTable = null;
                    snapshottedHost = null;
                }
            }
            finally
            {
                base.Dispose( canDisposeManagedResources );
            }
        }
    }
}
