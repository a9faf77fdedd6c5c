using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// Manages and provide required services related to logical sub-host.
    /// </summary>
    sealed class XmlFileLoader : AddinStream
    {
        /// <summary>
        /// Creates a new instance of <see cref="XmlFileLoader"/> for the given logicals host.
        /// </summary>
        /// <param name="logicalsHost">The logicals host that owns the sub-hosts.</param>
        internal XmlFileLoader(RegistrySerializer logicalsHost)
        {
            this.logicalsHost = logicalsHost;
        }

        /// <summary>
        /// Gets logical sub-hosts that are present at the moment.
        /// </summary>
        public SubHost[] LogicalSubHosts
        {
            // Each child of the Logicals host is cast to SubHost, so a child of another kind makes
            // this throw.
            get { return DomainsManager.GetSubDomains(logicalsHost.LogicalsHostAddress, RoutingAssignerArgs.IoStyle.None, Signals.None).Cast<SubHost>().ToArray(); }
        }

        /// <summary>
        /// Provides address of a logical sub-host for the given Service Reference Address.
        /// </summary>
        /// <param name="hostId">The reference for which corresponding Logicals Engine's sub-host address is to recovered.</param>
        /// <returns>The logical sub-host address that is internally used to refer the given service reference.</returns>
        public Address GetSubHostAddress(HostID hostId)
        {
            // The Logicals host ID becomes the host part and the given HostID value becomes the
            // sub-host part.
            return new Address(logicalsHost.LogicalsHostAddress.HostID, hostId.Value);
        }

        public SubHost GetSubHost(HostID hostId, bool createIfMissing = false)
        {
            var logicalHostAddress = GetSubHostAddress(hostId);
            var logicalHostDomain = DomainsManager.GetDomain(logicalHostAddress) as SubHost;
            // A lookup on its own never creates anything; a sub-host is built only when
            // createIfMissing is true and no sub-host exists at that address.
            return logicalHostDomain
                ?? (createIfMissing ? CreateSubHost(hostId) : null);
        }

        private SubHost CreateSubHost(HostID hostId)
        {
            // The sub-host number comes from the same address GetSubHost looked up, so a later
            // lookup finds this new domain.
            var subHost = GetSubHostAddress(hostId).SubHost;
            var name = hostId.ToString();
            var host = new SubHost(logicalsHost.LogicalsHost, subHost, name);
            if (!DomainsManager.RegisterDomain(host))
            {
                throw new System.InvalidOperationException();
            }
            return host;
        }
    
    #region private fields
        readonly RegistrySerializer logicalsHost;
        #endregion

    }
}
