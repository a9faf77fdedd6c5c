/*
 * Gathers six imported services into one MEF part. [Export] with a Shared creation policy makes a
 * container hand out a single instance, and the container fills each [Import] property through its
 * private setter after construction.
 */
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Hosts;
using PRIRORA.SolraLor.Networking.Diagnostics;
using PRIRORA.SolraLor.NetTableSwitch.Configuration;
using PRIRORA.SolraLor.Permissions;
using PRIRORA.SolraLor.Sessions;
using PRIRORA.SolraLor.UserMessaging;
using PRIRORA.SolraLor.WindowManagement;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.Utils.Composition;

namespace SolraLor
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class RegistrySettingsConditionInfo
    {
        /// <summary>
        /// The imports are not set yet while this runs, so the constructor must not use the
        /// properties.
        /// </summary>
        public RegistrySettingsConditionInfo()
        {
        }
        /// <summary>
        /// Each import is required by default, so composition fails if the container has no
        /// matching export. Each backing field below is written only by its property's setter.
        /// </summary>
        [Import]
        public ViewSettingsConditionInfo NetTableProvider { get { return activeManager; } private set { activeManager = value; } }
        [Import]
        public DomainsManager DomainsManager { get { return wrapperSet; } private set { wrapperSet = value; } }
        [Import]
        public HostsManager HostsManager { get { return outputDisposed; } private set { outputDisposed = value; } }
        [Import]
        public ConnectionsManager ConnectionsManager { get { return optionsCollection; } private set { optionsCollection = value; } }
        [Import]
        public PermissionsManager PermissionsManager { get { return windowHeader; } private set { windowHeader = value; } }
        [Import]
        public PRIRORA.SolraLor.Tagging.GlobalTagsRegistry GlobalTagsRegistry { get { return childContainer; } private set { childContainer = value; } }
        private ViewSettingsConditionInfo activeManager;
        private DomainsManager wrapperSet;
        private HostsManager outputDisposed;
        private ConnectionsManager optionsCollection;
        private PermissionsManager windowHeader;
        private PRIRORA.SolraLor.Tagging.GlobalTagsRegistry childContainer;
    }
}
