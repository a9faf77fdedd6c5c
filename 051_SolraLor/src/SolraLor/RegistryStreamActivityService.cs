/*
 * Clears snapshotted SolraLor state by deregistering, from the shared domains manager, the
 * addresses the injected address service reports, then calling IncreaseWindow on the global tags
 * registry. Both dependencies come from the MEF container as shared parts.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Creates an activity service used to clear all SolraLor state
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class RegistryStreamActivityService
    {
        private readonly DomainResolverActivityService domainResolver;
        private readonly DriveInfoActivityService addressesService;

        /// <summary>
        /// Ctor.
        /// </summary>
        [ImportingConstructor]
        private RegistryStreamActivityService(DomainResolverActivityService domainResolver,
            DriveInfoActivityService addressesService)
        {
            this.domainResolver = domainResolver;
            this.addressesService = addressesService;
        }

        /// <summary>Performs the activity this service implements</summary>
        public void LoadActivity()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

            // Each read of LoadActivity builds a new set, so it lists the registered hosts that
            // are not online and not excluded, plus the docking pane sub hosts, as they are when
            // this line runs.
            domainResolver.DomainsManager.Deregister(addressesService.LoadActivity.ToArray());
            domainResolver.GlobalTagsRegistry.IncreaseWindow();
        }
    }
}
