/*
 * Copies a resolved snapshotted host's data onto the host registered under its ID.
 * OrderViewAndClonePane renames the host through StoreFactoryActivityService, rewrites its aliases
 * in the NetTable, assigns its grouping in the DomainsManager, and then runs
 * PageQueueActivityService, disposing each helper right after its single call. The constructor
 * refuses hosts that lack a Host or are unresolved, and Dispose drops every reference, so an
 * instance serves one update.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class ConnectionStreamActivityService : DisposableObject
    {
        /// <summary>
        /// Shares the NetManager trace source instead of defining a category of its own.
        /// </summary>
        internal static readonly TraceSource previousUserData = NetManager.categoryHeader;

        private SnapshottedHost snapshottedHost;
        /// <summary>
        /// Captured once in the constructor, so UpdateGrouping uses the address the registered host
        /// had at that moment.
        /// </summary>
        private Address registeredAddress;
        private NetTable netTable;
        private DomainsManager domainsManager;

        /// <summary>
        /// Throws ArgumentException when the snapshotted host has no Host or is not resolved;
        /// RegisteredHost is read only after both checks pass.
        /// </summary>
        public ConnectionStreamActivityService(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
        {
            if (snapshottedHost.Host == null)
            {
                throw new ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
            }
            else if (!snapshottedHost.IsResolved)
            {
                throw new ArgumentException("Host ID has not been resolved", "snapshottedHost");
            }

            this.snapshottedHost = snapshottedHost;
            this.registeredAddress = this.snapshottedHost.RegisteredHost.Address;

            this.netTable = netTable;
            this.domainsManager = domainsManager;
        }

        private Host SnapshotHost
        {
            get
            {
                return this.snapshottedHost.Host;
            }
        }

        public void OrderViewAndClonePane()
        {
            using (StoreFactoryActivityService nameResolver = new StoreFactoryActivityService(this.snapshottedHost, this.netTable))
            {
                nameResolver.UpdateXmlFileAndClonePane();
            }

            this.UpdateAliases();
            UpdateGrouping();

            using (PageQueueActivityService fileConfigurer = new PageQueueActivityService(this.snapshottedHost, this.domainsManager))
            {
                fileConfigurer.AllocateVectorAndClonePane();
            }
        }

        /// <summary>
        /// Works on deep clones, so the snapshot's own aliases are not handed over; when the host
        /// is flagged as a new alias, its DeviceID is added as an extra alias, so two snapshot
        /// aliases become three entries sent for RegisteredHostId.
        /// </summary>
        private void UpdateAliases()
        {
            var aliases = this.SnapshotHost.Aliases.DeepClones().ToList();
            if (this.snapshottedHost.IsNewAlias)
            {
                aliases.Add(new Alias(this.SnapshotHost.DeviceID));
            }

            this.netTable.ResolveXmlFileAndClonePane(this.snapshottedHost.RegisteredHostId, aliases.ToArray());
        }

        /// <summary>
        /// A null GroupingID makes no call at all, leaving the current group assignment as it is.
        /// </summary>
        private void UpdateGrouping()
        {
            GroupingID groupingID = this.SnapshotHost.GroupingID;
            if (groupingID != null)
            {
                this.domainsManager.AssignToGroup(this.registeredAddress, groupingID);
            }
        }

        /// <summary>
        /// Only drops references; the manager, table and host that were passed in are not disposed
        /// here.
        /// </summary>
        protected override void Dispose(Boolean canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    this.domainsManager = null;
                    this.netTable = null;
                    this.snapshottedHost = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
