using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Hosts appearing in the snapshot, handled according to whether they were resolved.
    /// </summary>
    internal sealed class SnapshottedHostsRegistrar
    {
        private readonly SnapshottedHost[] snapshottedHosts;

        public SnapshottedHostsRegistrar(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        /// <summary>
        /// Passes the resolved hosts on for processing.
        /// </summary>
        /// <param name="domainsManager">
        /// The <see cref="DomainsManager"/> of the hosts
        /// </param>
        /// <param name="netTable">
        /// The NetTable for the local host.
        /// </param>
        public void ProcessResolvedHosts(DomainsManager domainsManager, NetTable netTable)
        {
            // The domains manager and net table are not used here; only the resolved hosts are
            // passed on.
            PageInvokerEditorSerializer.LoadMenu(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved));
        }

        /// <summary>
        /// Registers the unresolved hosts with the <see cref="DomainsManager"/>
        /// </summary>
        /// <param name="domainsManager">
        /// The <see cref="DomainsManager"/> with which to register Unresolved hosts
        /// </param>
        public void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            // The registerer takes the unresolved subset when it is constructed and is disposed
            // when registration returns.
            using (var registerer = new UnresolvedHostsRegisterer(snapshottedHosts))
            {
                registerer.RegisterUnresolvedHosts(domainsManager);
            }
        }

        /// <summary>
        /// Sends the map of resolved host IDs and the net table to the config list, and disposes
        /// both once the update returns.
        /// </summary>
        public void UpdateResolvedHosts(DomainsManager domainsManager, NetTable netTable)
        {
            using (PluginDictionaryEditorSerializer hostIdMap = 
                SnapshottedHostExtensions.ToResolvedHostIdMap(snapshottedHosts, domainsManager))
            {
                using (ConfigListEditorSerializer configList = new ConfigListEditorSerializer(netTable, hostIdMap))
                {
                    configList.UpdateActivatorAndReplaceBuilder();
                }
            }
        }
    }
}
