/*
 * Looks up and creates sub-host domains under the logicals host. Each sits at an address built
 * from the logicals host's HostID, with the given HostID's value as the sub-host part, so there is
 * one sub-host per owning host ID.
 */
using PRIRORA.SolraLor.Domains;
using System.Linq;

namespace PRIRORA.SolraLor.Logicals
{
    /// <summary>
    /// This helper class manages SubHost domains
    /// </summary>
    sealed class LogicalSubHostsManager : DomainsManagerUser
    {
        readonly LogicalsHostProvider _hostProvider;

        internal LogicalSubHostsManager(LogicalsHostProvider hostProvider)
        {
            _hostProvider = hostProvider;
        }

        public SubHost[] SubHosts
        {
            get
            {
                return DomainsManager.GetSubDomains(_hostProvider.LogicalsHostAddress).Cast<SubHost>().ToArray();
            }
        }

        public Address GetSubHostAddress(HostID hostId)
        {
            return new Address(_hostProvider.LogicalsHostAddress.HostID, hostId.Value);
        }

        public SubHost GetSubHost(HostID hostId, bool create = false)
        {
            var address = GetSubHostAddress(hostId);
            if (DomainsManager.GetDomain(address) is SubHost domain) { return domain; }
            // Without create, the caller gets null for an unregistered sub-host; with create, a
            // new one is built and registered.
            return !create ? null : CreateSubHost(hostId);
        }

        private SubHost CreateSubHost(HostID hostId)
        {
            // The index reuses the sub-host part of the computed address, so the new domain lands
            // where GetSubHost looks for it.
            var index = GetSubHostAddress(hostId).SubHost;
            var name = hostId.ToString();
            var newSubHost = new SubHost(_hostProvider.LogicalsHost, index, name);

            if (!DomainsManager.RegisterDomain(newSubHost))
            {
                throw new System.InvalidOperationException();
            }

            return newSubHost;
        }
    }
}
