namespace SolraLor
{
    using System;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Hosts;
    using PRIRORA.SolraLor.Snapshotting;

    using PRIRORA.UtilsLib;

    /// <summary>
    ///     Updates the register with elements that are available from snapshot.
    /// </summary>
    internal sealed class AspectResolverDirectoryManager : DisposableObject
    {
        #region Static Fields

        internal static readonly TraceSource lastWindowAndrootLog = NetManager.captionID;

        #endregion

        #region Fields

        private SnapshottedHost snapshottedHost;

        private Address registeredAddress;

        private NetTable netTable;

        private DomainsManager domainsManager;

        #endregion

        #region Constructors & Destructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="T:SolraLor.AspectResolverDirectoryManager" /> class.
        /// </summary>
        /// <param name="snapshottedHost">
        ///     The snapshotted host.
        /// </param>
        /// <param name="netTable">
        ///     The net table.
        /// </param>
        /// <param name="domainsManager">
        ///     The domains manager.
        /// </param>
        public AspectResolverDirectoryManager(SnapshottedHost snapshottedHost, NetTable netTable, DomainsManager domainsManager)
        {
            // Both checks run before anything is stored, so a bad host leaves the instance unbuilt
            // instead of failing part-way through an update.
            if (snapshottedHost.Host == null)
            {
                throw new ArgumentException("Host provided by snapshotted host is null", nameof(snapshottedHost));
            }

            if (!snapshottedHost.IsResolved)
            {
                throw new ArgumentException("Host ID has not been resolved", nameof(snapshottedHost));
            }

            this.snapshottedHost = snapshottedHost;
            // The address is read here, so RegisteredHost must be non-null once IsResolved is
            // true.
            this.registeredAddress = this.snapshottedHost.RegisteredHost.Address;
            this.netTable = netTable;
            this.domainsManager = domainsManager;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the host.
        /// </summary>
        private Host Host => this.snapshottedHost.Host;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Synchronises the registered hosts with those available from snapshot.
        /// </summary>
        public void HideSolutionAndReplaceDomain()
        {
            // Steps run in order: name, aliases, group, then the stub update; a throw in one stops
            // those that follow.
            using (var hostUpdater = new IconSetDirectoryManager(this.snapshottedHost, this.netTable))
            {
                hostUpdater.SearchFunctionAndReplaceDomain();
            }

            this.UpdateAliases();
            this.UpdateGroup();

            using (var stubHostUpdater = new DirectoryResolverDirectoryManager(this.snapshottedHost, this.domainsManager))
            {
                stubHostUpdater.CheckStubAndReplaceDomain();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Updates the aliases of the registered host with those recovered from the snapshot.
        /// </summary>
        private void UpdateAliases()
        {
            // Deep clones keep the snapshot's alias objects separate from those held by the net
            // table.
            var aliases = this.Host.Aliases.DeepClones().ToList();

            if (this.snapshottedHost.IsNewAlias)
            {
                // Adds the device id as an extra alias when the host is marked as newly aliased,
                // for example two snapshot aliases become three.
                aliases.Add(new Alias(this.Host.DeviceID));
            }

            // Sets the full alias list, so registered aliases missing from the snapshot are
            // replaced rather than merged.
            this.netTable.SetHostAliases(this.snapshottedHost.RegisteredHostId, aliases.ToArray());
        }

        /// <summary>
        ///     Registers the host group if necessary with the domain manager.
        /// </summary>
        private void UpdateGroup()
        {
            var group = this.Host.GroupingID;
            // A host without a group keeps its current grouping; the snapshot never clears one.
            if (group != null)
            {
                this.domainsManager.AssignToGroup(this.registeredAddress, group);
            }
        }

        #endregion

        #region Methods

        /// <summary>Releases the managed resources used by this <see cref="T:PRIRORA.UtilsLib.DisposableObject"/> and optionally releases unmanaged resources.</summary>
        /// <param name="canDisposeManagedResources">If <c>true</c>, this will dispose managed resources; if <c>false</c>, it will not dispose managed resources.</param>
        protected override void Dispose(bool canDisposeManagedResources)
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

        #endregion
    }
}
