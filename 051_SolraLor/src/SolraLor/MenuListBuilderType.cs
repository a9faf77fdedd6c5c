/*
 * A shared MEF part that gathers six managers and registries behind imported properties, so other
 * parts can import this one object and reach all of them. Each property has a private setter that
 * the container fills during composition. CreationPolicy.Shared makes the container hand out a
 * single instance to every importer.
 */
using System.ComponentModel.Composition;

using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    /// <summary>
    /// A bare Export publishes the part under its own class type, so importers must ask for
    /// MenuListBuilderType itself.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MenuListBuilderType
    {
        /// <summary>
        /// Each backing field stays null until composition satisfies the matching import, so
        /// reading a property before that returns null.
        /// </summary>
        private DeviceInfoBuilderType _netTableProvider = null;
        private DomainsManager _domainsManager = null;
        private HostsManager _hostsManager = null;
        private ConnectionsManager _connectionsManager = null;
        private PermissionsManager _permissionsManager = null;
        private GlobalTagsRegistry _globalTagsRegistry = null;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public MenuListBuilderType() { }

        #endregion Constructors

        #region Public properties

        /// <summary>
        /// MEF can assign through the private setter, which keeps code outside this class from
        /// replacing the reference.
        /// </summary>
        [Import]
        public DeviceInfoBuilderType NetTableProvider
        {
            get { return _netTableProvider; }
            private set { _netTableProvider = value; }
        }

        [Import]
        public DomainsManager DomainsManager
        {
            get { return _domainsManager; }
            private set { _domainsManager = value; }
        }

        [Import]
        public HostsManager HostsManager
        {
            get { return _hostsManager; }
            private set { _hostsManager = value; }
        }

        [Import]
        public ConnectionsManager ConnectionsManager
        {
            get { return _connectionsManager; }
            private set { _connectionsManager = value; }
        }

        [Import]
        public PermissionsManager PermissionsManager
        {
            get { return _permissionsManager; }
            private set { _permissionsManager = value; }
        }

        [Import]
        public GlobalTagsRegistry GlobalTagsRegistry
        {
            get { return _globalTagsRegistry; }
            private set { _globalTagsRegistry = value; }
        }

        #endregion Public properties
    }
}
