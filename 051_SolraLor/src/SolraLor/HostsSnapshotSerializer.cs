using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Serializer to serialize the hosts collection in a snapshot.
    /// </summary>
    internal sealed class HostsSnapshotSerializer 
    {
        /// <summary>
        /// The hosts in this snapshot
        /// </summary>
        private readonly SnapshottedHost[] snapshottedHosts;

        /// <summary>
        /// Constructs a snapshot serializer.
        /// </summary>
        /// <param name="snapshottedHosts">the snapshotted hosts</param>
        public HostsSnapshotSerializer(SnapshottedHost[] snapshottedHosts) { this.snapshottedHosts = snapshottedHosts; }

        /// <summary>
        /// Serialize the resolved snapshotted hosts.
        /// </summary>
        /// <param name="domainsManager">the domains manager</param>
        /// <param name="netTable">the net table</param>
        public void SerializeResolvedHosts(DomainsManager domainsManager, NetTable netTable)
        {
            // Unresolved hosts are skipped here; the domains manager and net table parameters are
            // not used by this method.
            ClientSerializerPaneEditor.DeployDeployment(snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved));
        }

        /// <summary>
        /// Register all unresolved snapshotted hosts.
        /// </summary>
        /// <param name="domainsManager">the domains manager to register with</param>
        public void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            // The registerer is disposed right after use so its array of unresolved hosts is
            // released.
            using (var hostsRegisterer = new UnresolvedHostsRegisterer(this.snapshottedHosts))
            {
                hostsRegisterer.RegisterUnresolvedHosts(domainsManager);
            }
        }

        /// <summary>
        /// Apply the mapping from snapshotted host ids to registered host ids to the net table.
        /// </summary>
        /// <param name="domainsManager">the domains manager</param>
        /// <param name="netTable">the net table</param>
        public void ApplyHostIdMapping(DomainsManager domainsManager, NetTable netTable)
        {
            // Both the mapping and the converter are disposed in reverse order of creation,
            // converter first, since the converter uses the mapping.
            using (var hostIdMapping = this.snapshottedHosts.ToHostIdMapping(domainsManager))
            {
                using (var converter = new EditorConverterPaneEditor(netTable, hostIdMapping))
                {
                    converter.SaveSolution();
                }
            }
        }
    }
}
