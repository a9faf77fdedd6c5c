using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Helper used when computing paths.
    /// </summary>
    internal sealed class FormDesignerMethodTree
    {
        /// <summary>
        /// Holds the local net table ID and the logicals host address; hosts with these addresses
        /// never count as reflecting, even when offline.
        /// </summary>
        private readonly HashSet<Address> localAddresses;

        /// <summary>
        /// Create the instance.
        /// </summary>
        internal FormDesignerMethodTree()
        {
            // Both addresses are read once at construction, so a later change to either provider
            // is not picked up by this instance.
            localAddresses = new HashSet<Address> { new Address(CoreComponentsImporter.NetTableProvider.NetTable.LocalId), LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address };
        }

        /// <summary>
        /// Returns the collection of hosts which "reflect" back to the local host.
        /// </summary>
        public HashSet<Address> PublishLine
        {
            // A new set is built on every read, so each caller gets a fresh result reflecting
            // current host states; duplicates from the two sources collapse.
            get { return new HashSet<Address>(GetReflectingHostAddresses()); }
        }

        /// <summary>
        /// Get all the host information that can "reflect back" to the local host.
        /// </summary>
        /// <remarks>This special casing is because these hosts aren't REALLY disconnected, they ARE connected to the local host, but
        /// the "view" is incorrect (it is from TcpIpClient's perspective TO the local host).</remarks>
        private IEnumerable<Address> GetReflectingHostAddresses()
        {
            // Hosts come first, then sub-hosts; the sub-host addresses are taken without the local
            // or online filter.
            foreach (Address child in
                CoreComponentsImporter.HostsManager.AllHosts.Where(IsReflectingHost).Select(host => host.Address))
                yield return child;

            foreach (Address child in LogicalDomainsProviders.Instance.SubHostDomainsProvider.ReduceForm.Select(subHost => subHost.Address))
                yield return child;
        }

        /// <summary>
        /// Determine if a host (which "reflects back" to the local host) warrents relaying on a path.
        /// </summary>
        /// <param name="host">Host being filtered</param>
        private bool IsReflectingHost(Host host)
        {
            // The local addresses are excluded before the status test, so an offline local host is
            // still never reported.
            if (localAddresses.Contains(host.Address))
                return false;
            // Any status other than Online counts, including Unknown.
            return host.NetStatus != NetworkStatus.Online;
        }
    }
}
