/*
 * Runs the registration steps for a fixed array of snapshotted hosts. Resolved hosts are handed to
 * RegisteredHostsUpdater, unresolved ones are registered through a short-lived
 * UnresolvedHostsRegisterer, and CheckSubDomains builds a host-id remapping from the resolved
 * hosts and resolves aliases against the net table.
 */
using System.Linq;

using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Permissions;

namespace PRIRORA.SolraLor.Snapshotting
{
    internal sealed class SnapshottedHostsRegisterer
    {
        private readonly SnapshottedHost[] snapshottedHosts;

        public SnapshottedHostsRegisterer(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        public void RegisterResolvedHosts(DomainsManager domainsManager, NetTable netTable)
        {
            // Only hosts whose IsResolved is true are passed on.
            RegisteredHostsUpdater.UpdateRegisteredHosts(this.snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved));
        }

        public void RegisterUnresolvedHosts(
            DomainsManager domainsManager
            )
        {
            // UnresolvedHostsRegisterer keeps only the hosts that are still unresolved and drops them on
            // dispose.
            using (var unresolvedHosts = new UnresolvedHostsRegisterer(snapshottedHosts))
            {
                unresolvedHosts.RegisterUnresolvedHosts(
                    domainsManager
                );
            }
        }

        public void CheckSubDomains(
            DomainsManager domainsManager,
            NetTable netTable)
        {
            // Both the id table and the resolver are disposed once ResolveAliases returns, even if
            // it throws.
            using (var hostOptionsPairs = this.snapshottedHosts.CreateHostIdMapping(domainsManager))
            using (var internalResolver = new ClientResolver(netTable, hostOptionsPairs))
            {
                // The remapping covers only hosts resolved when CreateHostIdMapping ran, so alias
                // resolution sees hosts that were resolved before this call.
                internalResolver.ResolveAliases();
            }
        }
    }
}
