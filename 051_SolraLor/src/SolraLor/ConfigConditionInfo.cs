/*
 * An abstract base that joins NodeStreamConditionInfo with the sub-domain interfaces. Subclasses
 * supply resolution, reverse lookup and sub-domain access, while Add and Remove are fixed here and
 * report no change.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal abstract class ConfigConditionInfo : NodeStreamConditionInfo, IHasSubDomains, IGetsDomains
    {
        public abstract Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle);

        public abstract DomainName Lookup(Address address, List<string> fields);

        public abstract IEnumerable<Domain> SubDomains { get; }

        public abstract IEnumerable<Domain> ReplaceEmulatorAndDisconnectNetwork();

        public abstract IODevice.Arrangement ArrangementOfSubDomains { get; }

        public abstract Domain Get(Address address);

        /// <summary>
        /// Returns false for every domain, without storing it or looking at it.
        /// </summary>
        public bool Add(Domain domain)
        {
            return false;
        }

        /// <summary>
        /// Returns false for every address and removes nothing.
        /// </summary>
        public bool Remove(Address address)
        {
            return false;
        }
    }
}
