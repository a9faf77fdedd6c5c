namespace SolraLor
{
    using System.Linq;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Connections;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Labelling;
    using PRIRORA.SolraLor.Permissions;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.SolraLor.Tagging;

    /// <summary>
    ///     Synchronises the register with a snapshot of SolraLor.
    /// </summary>
    internal class EditorStreamDirectoryManager
    {
        #region Fields

        private readonly Snapshot snapshot;

        private readonly HostsResolver resolver;

        private readonly SnapshottedHost[] snapshottedHosts;

        private readonly BookmarkStreamDirectoryManager hostsRegistrar;

        #endregion

        #region Constructors & Destructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="T:SolraLor.EditorStreamDirectoryManager" /> class.
        /// </summary>
        /// <param name="snapshot">
        ///     The snapshot.
        /// </param>
        /// <param name="resolver">
        ///     The resolver.
        /// </param>
        public EditorStreamDirectoryManager(Snapshot snapshot, HostsResolver resolver)
        {
            this.snapshot = snapshot;
            this.resolver = resolver;

            // Hosts are resolved once here and reused by the registrar and by permission address
            // mapping, so both see the same mapping.
            this.snapshottedHosts = resolver.ResolveHostsInSnapshot(snapshot);

            this.hostsRegistrar = new BookmarkStreamDirectoryManager(this.snapshottedHosts);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Updates the register with the snapshot contained in this instance.
        /// </summary>
        public void DisconnectEditor()
        {
            // Hosts are registered first, since permissions, tags and labels then refer to the
            // registered hosts and domains.
            this.hostsRegistrar.SortStore(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            this.RegisterConnections(CoreComponentsImporter.ConnectionsManager);
            this.RegisterPermissions(CoreComponentsImporter.PermissionsManager);
            this.LoadGlobalTags(CoreComponentsImporter.GlobalTagsRegistry, CoreComponentsImporter.NetTableProvider.NetTable);
            this.LoadLabellingSystems(LabellingManager.Instance, CoreComponentsImporter.NetTableProvider.NetTable);
        }

        public void BatchBuildServer()
        {
            this.hostsRegistrar.ReplaceDomain(CoreComponentsImporter.DomainsManager, CoreComponentsImporter.NetTableProvider.NetTable);
            this.hostsRegistrar.ConnectToolbox(CoreComponentsImporter.DomainsManager);
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Updates the connections register with connections nominated in snapshot.
        /// </summary>
        /// <param name="connectionsManager">
        ///     The connection manager.
        /// </param>
        private void RegisterConnections(ConnectionsManager connectionsManager)
        {
            // The connections are copied to an array before Register is called.
            connectionsManager.Register(this.snapshot.NetTable.Connections.ToArray());
        }

        /// <summary>
        ///     Updates the permissions registry with permissions that are nominated in snapshot.
        /// </summary>
        /// <param name="permissionsManager">
        ///     The permissions manager.
        /// </param>
        private void RegisterPermissions(PermissionsManager permissionsManager)
        {
            foreach (var permission in this.snapshot.Permissions)
            {
                // Both ends are mapped from snapshot ids to the addresses now registered, because
                // addresses can differ after a restart.
                var appliesTo = this.resolver.GetRegisteredAddress(this.snapshottedHosts, permission.AppliesTo);
                var target = this.resolver.GetRegisteredAddress(this.snapshottedHosts, permission.Target);

                permissionsManager.Register(permission.GetEquivalent(appliesTo, target));
            }
        }

        /// <summary>
        /// Loads the global tags.
        /// </summary>
        private void LoadGlobalTags(GlobalTagsRegistry globalTagsRegistry, NetTable netTable)
        {
            if (this.snapshot.GlobalTags == null)
            {
                return;
            }

            globalTagsRegistry.ShowSymbol(this.snapshot.GlobalTags);

            // References are resolved after the tags are loaded; domains with null Tags contribute
            // nothing instead of throwing.
            globalTagsRegistry.Lookup.ResolveReferences(netTable.AllDomains.SelectMany(domain => domain.Tags?.OfType<GlobalTagReference>() ?? Enumerable.Empty<GlobalTagReference>()));
        }

        /// <summary>
        ///     Loads the labelling systems.
        /// </summary>
        private void LoadLabellingSystems(LabellingManager labellingManager, NetTable netTable)
        {
            // Missing labelling data leaves the labelling manager unchanged instead of clearing
            // it.
            if (this.snapshot.LabellingSystems == null)
            {
                return;
            }

            labellingManager.LoadSnapshot(this.snapshot.LabellingSystems, netTable);
        }

        #endregion
    }
}
