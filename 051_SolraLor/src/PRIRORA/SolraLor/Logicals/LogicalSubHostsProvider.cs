/*
 * Maps host ids to sub-host domains under the single logicals host, registering a missing sub-host
 * when asked.
 */
using SolraLor;
using System;
using System.Linq;

namespace PRIRORA.SolraLor.Logicals
{
    internal sealed class LogicalSubHostsProvider : DomainsManagerUser
    {
        private readonly LogicalsHostProvider m_upperService;

        internal LogicalSubHostsProvider(LogicalsHostProvider logicalsHostProvider)
        {
            m_upperService = logicalsHostProvider;
        }

        public Domains.SubHost[] SubHosts
        {
            get
            {
                // Cast throws InvalidCastException if a child of the logicals host is not a
                // SubHost.
                return DomainsManager.GetSubDomains(m_upperService.LogicalsHostAddress).
                    Cast<Domains.SubHost>().ToArray();
            }
        }

        public Address GetSubHostAddress(HostID hostID)
        {
            // Keeps the logicals host's HostID and uses the host id value as the sub-host index.
            // For example, host id value 5 maps to sub-host 5 of the logicals host.
            return new Address(m_upperService.LogicalsHostAddress.HostID, hostID.Value);
        }

        public Domains.SubHost GetSubHost(HostID hostId, bool createOnNotFound = false)
        {
            var subHostAddress = GetSubHostAddress(hostId);
            var subHost = DomainsManager.GetDomain(subHostAddress) as Domains.SubHost;
            if (subHost != null)
            {
                return subHost;
            }

            // With createOnNotFound false a missing sub-host gives null. With true it is
            // registered, and a refused registration throws.
            return createOnNotFound ? RegisterSubHost(hostId) : null;
        }

        private Domains.SubHost RegisterSubHost(HostID hostId)
        {
            var index = GetSubHostAddress(hostId).SubHost;
            var name = hostId.ToString();

            var subHost = new Domains.SubHost(m_upperService.LogicalsHost, index, name);

            if (!DomainsManager.RegisterDomain(subHost))
            {
                throw new InvalidOperationException();
            }
            return subHost;
        }
    }
}
