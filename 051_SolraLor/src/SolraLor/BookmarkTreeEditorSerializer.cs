using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;
namespace SolraLor
{
    /// <summary>
    /// Updates a registered (possibly unresolved) host in the local address book to its state as represented by a
    /// snapshot, resolving host ID if not previously resolved.
    /// </summary>
    internal sealed class BookmarkTreeEditorSerializer : PRIRORA.UtilsLib.DisposableObject
    {
        internal static readonly System.Diagnostics.TraceSource lastDataAndcontainerDisposed =
            PRIRORA.SolraLor.NetManager.parentUri;

        #region Constructor & Fields

        private PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost;

        private PRIRORA.SolraLor.Address       registeredAddress;

        private PRIRORA.SolraLor.NetTable      netTable;

        private PRIRORA.SolraLor.Domains.DomainsManager domainsManager;

        /// <summary>
        /// Updates a registered (possibly unresolved) host in the local address book to its state as represented by a
        /// snapshot, resolving host ID if not previously resolved.
        /// </summary>
        /// <param name="domainsManager">Domains manager used to update the registered host's group and endpoints.</param>
        public BookmarkTreeEditorSerializer(PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost,
                                 PRIRORA.SolraLor.NetTable netTable,
                                 PRIRORA.SolraLor.Domains.DomainsManager domainsManager)
        {
            // Both checks run before any field is set, so an invalid snapshotted host never yields
            // a partly built updater.
            if (snapshottedHost.Host == null)              throw new System.ArgumentException("Host provided by snapshotted host is null", "snapshottedHost");
            if (!snapshottedHost.IsResolved) throw new System.ArgumentException(               "Host ID has not been resolved",               "snapshottedHost");

            this.snapshottedHost                 = snapshottedHost;
            registeredAddress                = this.snapshottedHost.RegisteredHost.Address;
            this.netTable            = netTable;
            this.domainsManager       = domainsManager;
        }

        #endregion



        #region Properties

        private PRIRORA.SolraLor.Domains.Host SnapshotHost
        {
            get { return snapshottedHost.Host; }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Update the registered host to match a snapshot.
        /// </summary>
        public void CheckSolutionAndReplaceBuilder()
        {
            // Order: name, then aliases, then group, then endpoints; each updater is disposed at
            // once so its references are released.
            using (var hostPropertiesUpdater = new DomainOptionsEditorSerializer(snapshottedHost, netTable))
                hostPropertiesUpdater.BatchBuildLineAndReplaceBuilder();

            UpdateAliases();
            UpdateGroup();

            using (var hostEndpointsUpdater = new DomainHelperEditorSerializer(snapshottedHost, domainsManager))
                hostEndpointsUpdater.CloseTemplateAndReplaceBuilder();
        }

        private void UpdateAliases()
        {
            // Deep clones keep the registered host's alias list from sharing objects with the
            // snapshot.
            var snapshottedAliases =
                SnapshotHost.Aliases
                                 .DeepClones()
                                 .ToList();
            // For a newly aliased host its device ID is added as an extra alias on top of the
            // snapshot's own aliases.
            if (snapshottedHost.IsNewAlias) snapshottedAliases.Add(new PRIRORA.SolraLor.Hosts.Alias(SnapshotHost.DeviceID));

            netTable.SetHostAliases(snapshottedHost.RegisteredHostId,
                                       snapshottedAliases.ToArray());
        }

        private void UpdateGroup()
        {
            var groupID = SnapshotHost.GroupingID;
            // A null grouping ID leaves the current group assignment untouched rather than
            // clearing it.
            if (groupID != null) domainsManager.AssignToGroup(registeredAddress, groupID);
        }

        #endregion


        #region Overrides of DisposableObject

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="canDisposeManagedResources"><c>true</c> to release both managed and unmanaged
        /// resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    domainsManager      = null;
                    netTable           = null;

                    snapshottedHost = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion
    }
}
