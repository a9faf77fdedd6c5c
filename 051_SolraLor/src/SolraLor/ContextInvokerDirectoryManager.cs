namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.CoreComponentsImporter;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Logicals;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Allows snapshot to re-populate the Domains object with a list of Hosts like they are when Domains is complete.
    /// </summary>
    internal sealed class ContextInvokerDirectoryManager
    {
        private readonly HashSet<Address> excludedAddresses;

        internal ContextInvokerDirectoryManager()
        {
            // The local net table ID and the logicals host are never replaced, so both are
            // collected once here and checked for every host.
            this.excludedAddresses = new HashSet<Address> { new Address(NetTableProvider.NetTable.LocalId), LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address };
        }

        /// <summary>
        /// Gets the addresses to update the domains manager with a read-in snapshot.
        /// </summary>
        public HashSet<Address> ReplaceDomain => new HashSet<Address>(this.GetAddressesToReplace());

        /// <summary>
        /// Enumerates the addresses of the hosts that are not online, followed by the addresses of the logical sub-host domains.
        /// </summary>
        private IEnumerable<Address> GetAddressesToReplace()
        {
            // Hosts that are online keep their registration; only offline or unknown hosts are
            // handed back for replacement.
            var CountStuffAndTimeOfEverything_OrderedDescending =
                from host in HostsManager.AllHosts.Where(this.IsReplaceableHost)
                select host.Address;
            foreach (var x in CountStuffAndTimeOfEverything_OrderedDescending)
            {
                yield return x;
            }

            // Sub-host domain addresses follow the host addresses, so a caller that enumerates in
            // order sees hosts first.
            var CountStuffAndTimeOfEverything_OrderedDescending2 =
                from subDomain in LogicalDomainsProviders.Instance.SubHostDomainsProvider.RebuildAssembly
                select subDomain.Address;
            foreach (var Y2 in CountStuffAndTimeOfEverything_OrderedDescending2)
            {
                yield return Y2;
            }
        }

        private bool IsReplaceableHost(Host host)
        {
            if (this.excludedAddresses.Contains(host.Address))
            {
                return false;
            }
            // A host whose status is Unknown also counts as replaceable, since only Online is
            // kept.
            return host.NetStatus != NetworkStatus.Online;
        }
    }
}
