using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Provide function to sanitize the registry before loading a snapshot: remove the hosts
    /// whose data the snapshot supplies.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DeploymentSiteConditionInfo
    {
        #region Fields

        private readonly RegistrySettingsConditionInfo activeManager;
        private readonly CommandLayoutConditionInfo wrapperSet;

        #endregion Fields

        #region Constructors

        [ImportingConstructor]
        private DeploymentSiteConditionInfo(RegistrySettingsConditionInfo activeManager, CommandLayoutConditionInfo wrapperSet)
        {
            this.activeManager = activeManager;
            this.wrapperSet = wrapperSet;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Must run before snapshot data is loaded, so that the loaded hosts do not meet live
        /// entries at the same addresses.
        /// </summary>
        public void ReplaceControl()
        {
            // Strip the snapshotted hosts from the registry.
            Snapshotter.Trace.TraceEventAlways(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");
            // The set is computed at this moment; a host that comes online after this call is not
            // removed.
            activeManager.DomainsManager.Deregister(wrapperSet.LoadCondition.ToArray());
            activeManager.GlobalTagsRegistry.ListPane();
        }

        #endregion Methods
    }
}
