/*
 * Maps host IDs to sub-host domains beneath the logicals host and creates and registers a sub-host
 * on demand. A sub-host's address is the logicals host ID with the host ID value as its sub-host
 * part, so each host ID maps to one address.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Provides access to logicals sub-host functionality
    /// </summary>
    internal sealed class LogicalsSubHostManager : DomainsManagerAccessor
    {
        private readonly LogicalsHostProvider hostProvider;

        internal LogicalsSubHostManager(LogicalsHostProvider hostProvider)
        {
            this.hostProvider = hostProvider;
        }

        /// <summary>
        /// Retrieves all currently registered logicals sub-hosts
        /// </summary>
        public SubHost[] SubHosts
        {
            get { return DomainsManager.GetSubDomains(hostProvider.LogicalsHostAddress).Cast<SubHost>().ToArray(); }
        }

        public Address GetSubHostAddress(HostID hostId)
        {
            return new Address(hostProvider.LogicalsHostAddress.HostID, hostId.Value);
        }

        public SubHost GetSubHost(HostID hostId, bool createIfNecessary = false) 
        {
            var ioHostAddress = GetSubHostAddress(hostId);

            // An existing domain at that address counts only if it is a SubHost. Otherwise the
            // method returns null, or tries to register a new sub-host when createIfNecessary is
            // set.
            if (DomainsManager.GetDomain(ioHostAddress) is SubHost ioHostDomain)
            {
                return ioHostDomain;
            }

            if (!createIfNecessary) 
                return null;

            // we need to create a new sub-host domain
            return CreateSubHost(hostId);
        }

        private SubHost CreateSubHost(HostID hostId)
        {
            var domainIndex = GetSubHostAddress(hostId).SubHost;
            var domainName = hostId.ToString();

            // The index comes from the sub-host part of the computed address and the name from the
            // host ID's text. LogicalsHost throws if the logicals host is not registered.
            var sourceDomain = new SubHost(hostProvider.LogicalsHost, domainIndex, domainName);
            var registrationResult = DomainsManager.RegisterDomain(sourceDomain);

            if (!registrationResult) 
                throw new InvalidOperationException();

            return sourceDomain;
        }
    }
}
