using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// An activity service for applying SolraLor snapshots
    /// </summary>
    internal sealed class PackageTableActivityService
    {
        private readonly PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] snapshottedHosts;

        /// <summary>Ctor.</summary>
        /// <param name="snapshottedHosts">The snapshotted hosts to apply</param>
        public PackageTableActivityService(PRIRORA.SolraLor.Snapshotting.SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        /// <summary>
        /// Passes all resolved snapshotted hosts to the template loader
        /// </summary>
        /// <param name="templateLoader">The template loader to pass the resolved hosts to</param>
        public void ClonePane(TemplateLoaderActivityService templateLoader, DomainsManager domainsManager, NetTable netTable)
        {
            // Only resolved hosts are passed on; the domains manager and net table arguments go
            // unused here.
            templateLoader.CloseStub(snapshottedHosts.Where(x => x.IsResolved));
        }

        /// <summary>
        /// Registers all unresolved snapshotted hosts in the provided domains manager
        /// </summary>
        /// <param name="domainsManager">The domains manager to register hosts in</param>
        public void LoadActivity(DomainsManager domainsManager)
        {
            // The registerer keeps only the unresolved hosts and is disposed even if registration
            // throws.
            using (var processer = new ProcessTokenActivityService(snapshottedHosts))
            {
                processer.NavigateXmlFileAndClonePane(domainsManager);
            }
        }

        /// <summary>
        /// Configures the provided net table from the resolved snapshotted hosts, mapped to their registered hosts.
        /// </summary>
        /// <param name="domainsManager">The domains manager holding the registered hosts</param>
        public void IncreaseAction(DomainsManager domainsManager, NetTable netTable)
        {
            // Only resolved hosts enter the id map, so hosts left unresolved by LoadActivity are
            // skipped; run LoadActivity first when those should be configured too.
            using (var hostsMemory = ActivityResolverActivityService.ClonePane(snapshottedHosts, domainsManager))
            {
                // Disposed inside the id map's scope, so the map outlives its user.
                using (var connectionsConfigurator = new SolutionConverterActivityService(netTable, hostsMemory))
                {
                    connectionsConfigurator.CloseFunctionAndClonePane();
                }
            }
        }
    }
}
