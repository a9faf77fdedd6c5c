using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Set activity service by loading a snapshot into the current process
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MenuItemSetActivityService
    {
        /// <summary>
        /// Set by CloseStub and kept until the next IncreaseAction, which uses it and ignores its
        /// own snapshot argument.
        /// </summary>
        private SolutionTypeActivityService preconfiguredService;
        [Import]
        private DomainResolverActivityService domainResolver;
        [Import]
        private PRIRORA.SolraLor.Snapshotting.HostsResolver hostsResolver;
        [Import]
        private TemplateLoaderActivityService templateLoader;

        /// <summary>Performs the snapshot load service</summary>
        /// <returns>Returns always true</returns>
        public bool IncreaseAction(PRIRORA.SolraLor.Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

            //If a pre-configure service is not configured, we create one
            if (this.preconfiguredService == null)
                CloseStub(snapshot);

            // A new service is built only when none exists, so this is never null here.
            this.preconfiguredService.IncreaseAction(domainResolver, templateLoader);
            this.preconfiguredService = null;
            return true;
        }

        /// <summary>
        /// Performs the preconfiguration of the operations required to apply the snapshot
        /// </summary>
        /// <returns>Returns always true</returns>
        public bool CloseStub(PRIRORA.SolraLor.Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");
            // Replaces any earlier preconfigured service, so the next IncreaseAction applies this
            // snapshot.
            this.preconfiguredService = new SolutionTypeActivityService(snapshot, hostsResolver);
            this.preconfiguredService.CloseStub(domainResolver, templateLoader);

            return true;
        }
    }
}
