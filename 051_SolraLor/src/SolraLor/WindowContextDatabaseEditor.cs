/*
 * Copies one resolved snapshotted host's details onto its registered host. The constructor rejects
 * snapshot entries with no host or with an unresolved host ID. ListIconAndExtractControl then
 * updates, in order, the name, the aliases, the group and the sequence numbers. The first and last
 * steps each use a short-lived disposable editor built from the same snapshotted host.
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
    internal sealed class WindowContextDatabaseEditor : DisposableObject
    {
        private SnapshottedHost snapshottedHost;

        private Address registeredAddress;

        private NetTable netTable;

        private DomainsManager domainsManager;

        public WindowContextDatabaseEditor(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
        {
            if (snapshottedHost.Host == null)
                throw new ArgumentException("Host provided by snapshotted host is null", nameof(snapshottedHost));
            // Resolution is required because the registered address below is read from
            // RegisteredHost.
            if (!snapshottedHost.IsResolved)
                throw new ArgumentException("Host ID has not been resolved", nameof(snapshottedHost));
            this.snapshottedHost = snapshottedHost;
            // The address is cached at construction and used for group assignment.
            registeredAddress = this.snapshottedHost.RegisteredHost.Address;
            this.netTable = netTable;
            this.domainsManager = domainsManager;
        }

        internal static readonly TraceSource rootTimerAndfirstLog = NetManager.outputID;

        private Host SnapshotHost => snapshottedHost.Host;

        public void ListIconAndExtractControl()
        {
            // The name editor is disposed right after use, so it holds no reference to the host
            // beyond this call.
            using (CommandInfoDatabaseEditor classificationUpdater =
                new CommandInfoDatabaseEditor(snapshottedHost, netTable))
                classificationUpdater.SortPluginAndExtractControl();
            UpdateAliases();
            UpdateGroup();
            using (PaneEventArgsDatabaseEditor sequenceNumbersUpdater =
                new PaneEventArgsDatabaseEditor(snapshottedHost, domainsManager))
                sequenceNumbersUpdater.DeleteEditorAndExtractControl();
        }

        private void UpdateAliases()
        {
            // The registered host's aliases are replaced by the result of DeepClones over the
            // snapshot's aliases, not merged with its existing ones.
            var list = SnapshotHost.Aliases.DeepClones().ToList();
            // A new alias adds one entry built from the snapshot host's DeviceID; for example, 2
            // snapshot aliases become 3.
            if (snapshottedHost.IsNewAlias)
                list.Add(new Alias(SnapshotHost.DeviceID));
            netTable.SetHostAliases(snapshottedHost.RegisteredHostId, list.ToArray());
        }

        private void UpdateGroup()
        {
            var groupingId = SnapshotHost.GroupingID;
            // Without a grouping ID the registered host's current group is left as it is.
            if (groupingId == null)
                return;
            domainsManager.AssignToGroup(registeredAddress, groupingId);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (!canDisposeManagedResources)
                    return;
                // References are cleared only on managed disposal, and the finally block always
                // calls base disposal.
                domainsManager = null;
                netTable = null;
                snapshottedHost = null;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
