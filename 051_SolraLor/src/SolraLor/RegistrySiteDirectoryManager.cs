namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.CoreComponentsImporter;
    using PRIRORA.SolraLor.Labelling;
    using PRIRORA.SolraLor.Snapshotting;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Used to clear the snapshotted data from the domains and the label registrations
    /// </summary>
    internal sealed class RegistrySiteDirectoryManager
    {
        private readonly ContextInvokerDirectoryManager hostsState;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrySiteDirectoryManager"/> class.
        /// </summary>
        internal RegistrySiteDirectoryManager()
        {
            this.hostsState = new ContextInvokerDirectoryManager();
        }

        /// <summary>
        /// Clears the triplet-host mappings and the registered labels.
        /// </summary>
        public void ReplaceDomain()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");
            // Snapshot the addresses into an array before deregistering, because the set is built
            // lazily from the live host list that deregistration changes.
            DomainsManager.Deregister(this.hostsState.ReplaceDomain.ToArray());
            // Tags and label associations are cleared after the domains, so nothing still refers
            // to a deregistered host while its labels are removed.
            GlobalTagsRegistry.DeployMenu();
            LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}
