using System.ComponentModel.Composition;

using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Tagging;

namespace SolraLor
{
    #region Imports container

    /// <summary>
    /// Container for all ION environment data needed by component management.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class OutlineServiceServerLayout
    {
        #region Properties

        /// <summary>
        /// Shared export, so every importer gets the same layout and the same set of environment
        /// managers; the table provider is imported with the others and has no other role here.
        /// </summary>
        [Import]
        public ToolboxCollectionServerLayout NetTableProvider { get; private set; }

        /// <summary>
        /// Stores information about all domains defined in the ION environment.
        /// </summary>
        [Import]
        public DomainsManager DomainsManager { get; private set; }

        /// <summary>
        /// Stores information about all hosts defined in the ION environment.
        /// </summary>
        [Import]
        public HostsManager HostsManager { get; private set; }

        /// <summary>
        /// Stores information about all connections defined in the ION environment.
        /// </summary>
        [Import]
        public ConnectionsManager ConnectionsManager { get; private set; }

        /// <summary>
        /// Stores information about all permissions defined in the ION environment.
        /// </summary>
        [Import]
        public PRIRORA.SolraLor.Permissions.PermissionsManager PermissionsManager { get; private set; }

        /// <summary>
        /// Global tag configuration
        /// </summary>
        [Import]
        public GlobalTagsRegistry GlobalTagsRegistry { get; private set; }
        #endregion
    }

    #endregion
}
