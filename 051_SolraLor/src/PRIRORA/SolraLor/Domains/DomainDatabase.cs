using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor.Hosts;

namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// The top of the domain tree: the hosts by host ID, each holding its sub-hosts, slots, ios
    /// and components. Deeper domains are added, found, resolved and removed through the host
    /// that owns them. The callers (the net table) hold the table lock around every call.
    /// </summary>
    [DataContract(Name = "DomainDatabase")]
    internal sealed class DomainDatabase : IContainsDomains
    {
        private Dictionary<HostID, Host> m_hosts = new Dictionary<HostID, Host>();

        /// <summary>
        /// The hosts, in host ID order.
        /// </summary>
        public Host[] Hosts
        {
            get { return m_hosts.Values.OrderBy(host => host.Address.HostID).ToArray(); }
        }

        [DataMember(Name = "Hosts")]
        private Host[] HostItems
        {
            get { return Hosts; }
            set
            {
                // Addresses are not serialised: each host rebuilds its own (and its sub-domains')
                // from its index, as on registration.
                m_hosts = new Dictionary<HostID, Host>();
                foreach (var host in value ?? new Host[0])
                {
                    host.AdjustParentAddress(host);
                    m_hosts[host.Address.HostID] = host;
                }
            }
        }

        public IEnumerable<Domain> SubDomains
        {
            get { return Hosts; }
        }

        public NetworkTypes.IODevice.Arrangement ArrangementOfSubDomains
        {
            get { return NetworkTypes.IODevice.Arrangement.Sequential; }
        }

        public Domain this[Address address]
        {
            get { return Get(address); }
        }

        public Domain Get(Address address)
        {
            if (address.IsFullyMasked)
                return null;

            Host host;
            if (!m_hosts.TryGetValue(address.HostID, out host))
                return null;

            return address.IsHostID ? host : host.Get(address);
        }

        /// <summary>
        /// A host replaces any host of the same ID; a deeper domain is added only under a host
        /// that is present.
        /// </summary>
        public bool Add(Domain domain)
        {
            var address = domain.Address;
            if (address.IsFullyMasked)
                return false;

            if (address.IsHostID)
            {
                var host = domain as Host;
                if (host == null)
                    return false;
                m_hosts[address.HostID] = host;
                return true;
            }

            Host owner;
            return m_hosts.TryGetValue(address.HostID, out owner) && owner.Add(domain);
        }

        public bool Remove(Address address)
        {
            if (address.IsFullyMasked)
                return false;

            if (address.IsHostID)
                return m_hosts.Remove(address.HostID);

            Host owner;
            return m_hosts.TryGetValue(address.HostID, out owner) && owner.Remove(address);
        }

        /// <summary>
        /// Hosts are matched by exact name, the first in host ID order winning; a deeper name is
        /// resolved by that host. A blank or unknown name gives the fully masked address.
        /// </summary>
        public Address Resolve(DomainName domainName, IoStyle ioStyle = default(IoStyle))
        {
            var name = domainName.Host;
            if (name == string.Empty)
                return Address.FullyMasked;

            var host = Hosts.FirstOrDefault(h => h.Name == name);
            if (host == null)
                return Address.FullyMasked;

            return domainName.IsHostID ? host.Address : host.Resolve(domainName, ioStyle);
        }

        public DomainName Lookup(Address address, List<string> fields)
        {
            Host host;
            if (address.IsFullyMasked || !m_hosts.TryGetValue(address.HostID, out host))
                return DomainName.Blank;

            fields.Add(host.Name);
            return address.IsHostID ? new DomainName(fields) : host.Lookup(address, fields);
        }

        public bool SetHostAliases(HostID hostId, Alias[] aliases)
        {
            Host host;
            if (!m_hosts.TryGetValue(hostId, out host))
                return false;

            host.Aliases = aliases;
            return true;
        }
    }
}
