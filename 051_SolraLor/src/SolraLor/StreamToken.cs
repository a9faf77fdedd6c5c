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
    /// <summary>
    /// A snapshotted host load thread, tasked with loading a single snapshotted
    /// host
    /// </summary>
    internal sealed class StreamToken : DisposableObject
    {
        #region Class-Scope Fields

        internal static readonly TraceSource nextQuery
            = NetManager.parentTimer;


        #endregion

        #region Instance Fields

        private SnapshottedHost snapshottedHost;
        private Address registeredAddress;
        private NetTable netTable;
        private DomainsManager domainsManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Both checks happen up front because loading needs the snapshotted Host, and it needs
        /// RegisteredHost, which depends on the ID being resolved.
        /// </summary>
        public StreamToken(
            SnapshottedHost snapshottedHost,
            NetTable netTable,
            DomainsManager domainsManager)
        {
            if (snapshottedHost.Host == null)
                throw new ArgumentException("Host provided by snapshotted host is null", nameof(snapshottedHost));
            if (!snapshottedHost.IsResolved)
                throw new ArgumentException("Host ID has not been resolved", nameof(snapshottedHost));

            this.snapshottedHost = snapshottedHost;
            // The address is captured now, so LoadGroup does not depend on RegisteredHost after
            // construction.
            registeredAddress = this.snapshottedHost.RegisteredHost.Address;
            this.netTable = netTable;
            this.domainsManager = domainsManager;
        }

        #endregion

        #region Instance Properties

        private Host SnapshotHost
        {
            get { return snapshottedHost.Host; }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Loads the snapshot.
        /// </summary>
        public void EnableReference()
        {
            // Load host name and ID - change of name won't apply to local host
            using (var u = new CommandTable(snapshottedHost, netTable))
                u.QuoteAction();

            // Load snapshotted host-scopes aliases
            LoadAliases();

            // Load snapshotted host groups
            LoadGroup();

            // Load snapshotted host domains
            using (var d = new DiskConverter(snapshottedHost, domainsManager))
                d.PrintPciture();
            
        }

        private void LoadAliases()
        {
            // Deep clones stop the registered host from sharing alias instances with the snapshot.
            var aliases = SnapshotHost.Aliases.DeepClones().ToList();

            // Ensure alias for the current ID exists if current ID isn't the registered ID
            if (snapshottedHost.IsNewAlias)
                aliases.Add(new Alias( SnapshotHost.DeviceID));

            // Aliases are set as a whole on the registered host ID, replacing what was there
            // before.
            netTable.SetHostAliases(snapshottedHost.RegisteredHostId, aliases.ToArray());
        }

        

        private void LoadGroup()
        {
            // A host with no grouping ID keeps whatever group it already has.
            var groupId = SnapshotHost.GroupingID;
            if (groupId != null)
                domainsManager.AssignToGroup(registeredAddress, groupId);
        }

        #endregion

        #region Overrides of DisposableObject

        /// <summary>
        /// Controls how the object is disposed. All classes that inherit from
        /// <see cref="DisposableObject" />should call the base member unless there are
        /// special cases involved where this would not be needed.
        /// </summary>
        /// <param name="canDisposeManagedResources">true if the object be disposed; otherwise,
        /// false. This is typically the value of <see cref="DisposableObject.IsDisposing" />.</param>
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
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion
    }
}
