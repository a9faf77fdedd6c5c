/*
 * Runs three passes over one shared array of snapshotted hosts: FindStore hands the resolved ones
 * to PartitionEventArgsActivityQueue, BuildAssistant registers the unresolved ones in a
 * DomainsManager, and FreeCondition builds a resolver table from the resolved ones and uses it
 * with the net table.
 */
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace PRIRORA.SolraLor
{
    internal sealed class BuilderDictionaryActivityQueue
    {
        private readonly SnapshottedHost[] snapshottedHosts;

        public BuilderDictionaryActivityQueue(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        public void FindStore(DomainsManager domainsManager, NetTable netTable)
        {
            PartitionEventArgsActivityQueue.ConnectEmulator(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved));
        }

        public void BuildAssistant(DomainsManager domainsManager)
        {
            using (var hostsRegisterer = new ToolbarLayoutActivityQueue(snapshottedHosts))
                hostsRegisterer.ConnectGroupAndFindStore(domainsManager);
        }

        public void FreeCondition(DomainsManager domainsManager, NetTable netTable)
        {
            // Both objects are disposed when the call ends; the resolver table is keyed by each
            // resolved host's HostID, so two resolved hosts with the same HostID make ToDictionary
            // throw.
            using (var resolverTable = ClientCollectionActivityQueue.FindStore(snapshottedHosts, domainsManager))
            using (var unregisteredHostsDomainsAndSubDomainsLink = new ResourceConverterActivityQueue(netTable, resolverTable))
                unregisteredHostsDomainsAndSubDomainsLink.InsertActivatorAndFindStore();
        }
    }
}
