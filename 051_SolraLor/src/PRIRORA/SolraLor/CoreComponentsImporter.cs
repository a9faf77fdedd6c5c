using System.ComponentModel.Composition;
using PRIRORA.SolraLor.AllowedDevices;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Snapshotting.FileSync;
using PRIRORA.SolraLor.Tagging;
using PRIRORA.SolraLor.Validation;

namespace PRIRORA.SolraLor {
    /// <summary>
    /// Central repository for accessing all the high cohesion services, used for SolraLor data layer.
    /// </summary>
    public sealed class CoreComponentsImporter {
        /// <summary>
        /// Gets the net table provider.
        /// </summary>
        /// <value>The net table provider.</value>
        public static NetTableProvider NetTableProvider { get; private set; }
        /// <summary>
        /// Gets the hosts manager.
        /// </summary>
        /// <value>The hosts manager.</value>
        public static HostsManager HostsManager { get; private set; }
        /// <summary>
        /// Gets the global tags registry.
        /// </summary>
        /// <value>The global tags registry.</value>
        [Export]
        public static GlobalTagsRegistry GlobalTagsRegistry { get; private set; }
        /// <summary>
        /// Gets the domains manager.
        /// </summary>
        /// <value>The domains manager.</value>
        [Export]
        public static DomainsManager DomainsManager { get; private set; }
        /// <summary>
        /// Gets the connections manager.
        /// </summary>
        /// <value>The connections manager.</value>
        public static ConnectionsManager ConnectionsManager { get; private set; }
        /// <summary>
        /// Gets the dynamic ports registry of the connections manager, for the commands composed by MEF.
        /// </summary>
        [Export]
        public static DynamicPortsRegistry DynamicPortsRegistry => ConnectionsManager?.DynamicPortsRegistry;
        /// <summary>
        /// Gets the permissions manager.
        /// </summary>
        /// <value>The permissions manager.</value>
        [Export]
        public static PermissionsManager PermissionsManager { get; private set; }
        /// <summary>
        /// Gets the allowed devices database.
        /// </summary>
        /// <value>The allowed devices database.</value>
        public static AllowedDevicesDatabase AllowedDevicesDatabase { get; private set; }
        /// <summary>
        /// Gets the snapshot validator.
        /// </summary>
        /// <value>The snapshot validator.</value>
        public static SnapshotValidator SnapshotValidator { get; private set; }
        /// <summary>
        /// Gets the network manager.
        /// </summary>
        /// <value>The network manager.</value>
        [Export]
        public static NetManager NetManager { get; private set; }
        /// <summary>
        /// Gets the snapshotter of the network manager and the registered local and logicals host
        /// providers and the file synchroniser, for the commands composed by MEF.
        /// </summary>
        [Export]
        public static Snapshotter Snapshotter => NetManager?.Snapshotter;
        [Export]
        public static IProvidesLocalHost LocalHostProvider => LocalHostProviderManager.Instance.LocalHostProvider;
        [Export]
        public static IProvidesLogicalsHost LogicalsHostProvider => LogicalDomainsProviders.Instance.HostProvider;
        [Export]
        internal static NetFileSynchronizer FileSync => NetManager?.FileSync;
        /// <summary>
        /// Instantiates all io net services. This method must be called first before any services can be accessed.
        /// </summary>
        public static void Initialise()
        {
            // Each property is replaced on every call, so calling this again discards the previous
            // instances. Until it has run, every property is null.
            NetTableProvider = new NetTableProvider();

            // The net table provider must be created first, because the hosts manager is built on
            // its table.
            HostsManager = new HostsManager(NetTableProvider.NetTable);
            // The remaining services take no arguments here, so their relative order is not
            // constrained by this method.
            GlobalTagsRegistry = new GlobalTagsRegistry();
            // No tag UID generator is given: the registry's lookup falls back to a RandomIntUidGenerator.
            GlobalTagsRegistry.Initialise(null);
            DomainsManager = new DomainsManager();
            ConnectionsManager = new ConnectionsManager();
            PermissionsManager = new PermissionsManager();
            AllowedDevicesDatabase = new AllowedDevicesDatabase();
            SnapshotValidator = new SnapshotValidator();
            NetManager = new NetManager();
        }
    }
}
