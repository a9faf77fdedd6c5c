/*
 * Holds one snapshot's host array and runs three independent operations over it: handling resolved
 * hosts, registering unresolved hosts, and resolving host ids through a mapping from snapshot ids
 * to registered ids. Each operation filters the array itself by IsResolved.
 */
namespace SolraLor
{
    using System.Linq;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;

    internal sealed class SnapshottedHostsProcessor
    {
        private readonly SnapshottedHost[] snapshottedHosts;

        public SnapshottedHostsProcessor(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        public void ProcessResolvedHosts(DomainsManager domainsManager, global::PRIRORA.SolraLor.NetTable netTable)
        {
            // Only resolved hosts are passed, and the filter is lazy: it runs when FormatPciture
            // enumerates the sequence.
            AssistantInfoPluginEventArgs.FormatPciture(this.snapshottedHosts.Where(v => v.IsResolved));
        }

        public void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            // The registerer keeps its own copy of the unresolved subset, which is released when
            // the using block disposes it.
            using (var snapshottedHostsRegisterer = new UnresolvedHostsRegisterer(this.snapshottedHosts))
            {
                snapshottedHostsRegisterer.RegisterUnresolvedHosts(domainsManager);
            }
        }

        public void ResolveHostIds(DomainsManager domainsManager, global::PRIRORA.SolraLor.NetTable netTable)
        {
            // The mapping covers only hosts already marked resolved; the nested usings dispose the
            // resolver before the mapping.
            using (var composer = SnapshottedHostExtensions.CreateHostIdMapping(this.snapshottedHosts, domainsManager))
            {
                using (var resolver = new AssemblyAttributePluginEventArgs(netTable, composer))
                {
                    resolver.SelectPane();
                }
            }
        }
    }
}
