/*
 * Applies one snapshotted host's data to its registered counterpart in the NetTable and the
 * domains manager. The constructor rejects a host that is null or unresolved, and it reads the
 * registered address right away. UpdateRegisteredHostAccordingToRestoredSnapshot then applies the
 * name, the aliases, the grouping and the remaining host details in that order. The name and the
 * remaining details go through short-lived helpers that are disposed after each step. Disposing
 * drops the held references.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>Aggregates resources for updating nominated non-local host, according to snapshot of <see cref="Host">host</see>.</summary>
    internal sealed class NonLocalHostUpdater : DisposableObject
    {
        #region instance variables

        internal static readonly TraceSource traceSource = NetManager.TraceSource;
        private SnapshottedHost snapshottedHost;
        private Address registeredHostAddress;
        private NetTable netTable;
        private DomainsManager domainsManager;

        #endregion

        #region construction and finalisation

        /// <summary>Aggregates resources for updating nominated host.</summary>
        /// <param name="snapshottedHost">Address at which host, and name to be applied, can be found in <see cref="netTable">registered NetTable</see>.</param>
        /// <param name="netTable"><see cref="CoreComponentsImporter.NetTableProvider">registered</see> NetTable.</param>
        /// <param name="domainsManager"><see cref="CoreComponentsImporter.DomainsManager">registered</see> domains manager.</param>
        public NonLocalHostUpdater(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
        {
            // Checked at construction rather than at update time, so an unusable host fails early
            // with an ArgumentException that names the parameter.
            if (snapshottedHost.Host == null)
                throw new ArgumentException("Host provided by snapshotted host is null", nameof(snapshottedHost));
            if (!snapshottedHost.IsResolved)
                throw new ArgumentException("Host ID has not been resolved", nameof(snapshottedHost));

            this.snapshottedHost = snapshottedHost;
            // Read once here, so updateGrouping uses the address as it was at construction.
            this.registeredHostAddress = this.snapshottedHost.RegisteredHost.Address;
            this.netTable = netTable;
            this.domainsManager = domainsManager;
        }

        #endregion

        #region state interface

        private Host SnapshotHost => this.snapshottedHost.Host;

        #endregion

        #region event handler

        public void UpdateRegisteredHostAccordingToRestoredSnapshot()
        {
            using (var nameUpdater = new RegisteredHostNameUpdater(this.snapshottedHost, this.netTable))
                nameUpdater.UpdateName();
            updateAliases();
            updateGrouping();
            using (var updater = new RegisteredHostUpdater(this.snapshottedHost, this.domainsManager))
                updater.Update();
        }

        private void updateAliases()
        {
            // ToList builds a new list, so adding to it below leaves the snapshot host's Aliases
            // unchanged.
            var aliases = this.SnapshotHost.Aliases.DeepClones().ToList();
            // For a new alias, the snapshot host's DeviceID is added: two snapshot aliases become
            // three in the array passed to SetHostAliases.
            if (this.snapshottedHost.IsNewAlias)
                aliases.Add(new Alias(this.SnapshotHost.DeviceID));
            this.netTable.SetHostAliases(this.snapshottedHost.RegisteredHostId, aliases.ToArray());
        }

        private void updateGrouping()
        {
            var grouping = this.SnapshotHost.GroupingID;
            // A null grouping makes no AssignToGroup call, so the registered host keeps its
            // current group.
            if (grouping != null) this.domainsManager.AssignToGroup(this.registeredHostAddress, grouping);
        }

        #endregion

        #region disposable object members

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // References are cleared only on the managed-disposal path; base.Dispose runs in
                // every case through the finally block.
                if (canDisposeManagedResources)
                {
                    this.domainsManager = null;
                    this.netTable = null;
                    this.snapshottedHost = null;
                }
            }
            finally { base.Dispose(canDisposeManagedResources); }
        }

        #endregion
    }
}
