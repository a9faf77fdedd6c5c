/*
 * Holds a fixed array of snapshotted hosts and runs three restore steps over it. SaveStream passes
 * only the resolved hosts to ProcessOptionsSymbolSite.DisconnectBitmap. ChangeMemory hands the
 * whole array to a PcitureFactorySymbolSite, which keeps the unresolved hosts and registers clones
 * of them. RebuildPath builds a map from snapshotted host ids to registered host ids and lets a
 * QueueConverterSymbolSite apply it with the net table.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.SolraLor.Domains;


namespace SolraLor
{
    internal sealed class ConnectionTreeSymbolSite
    {
        private readonly SnapshottedHost[] snapshottedHosts;

        public ConnectionTreeSymbolSite(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        public void SaveStream(DomainsManager domainsManager, NetTable netTable)
        {
            ProcessOptionsSymbolSite.DisconnectBitmap(from host in this.snapshottedHosts
                                   where host.IsResolved
                                   select host);
        }

        public void ChangeMemory(DomainsManager domainsManager)
        {
            // The using block disposes the maker after registration, which drops its array of
            // unresolved hosts.
            using (var remoteComponentMaker = new PcitureFactorySymbolSite(this.snapshottedHosts))
            {
                remoteComponentMaker.RebuildProjectAndSaveStream(domainsManager);
            }
        }

        public void RebuildPath(DomainsManager domainsManager, NetTable netTable)
        {
            using (ImageHelperSymbolSite hostIdWrap = this.snapshottedHosts.SaveStream(domainsManager))
            {
                // The nested usings dispose the converter first and the id map second, so the map
                // stays alive for the whole CheckDiskAndSaveStream call.
                using (var remoteDomainMaker = new QueueConverterSymbolSite(netTable, hostIdWrap))
                {
                    remoteDomainMaker.CheckDiskAndSaveStream();
                    return;
                }
            }
        }
    }
}
