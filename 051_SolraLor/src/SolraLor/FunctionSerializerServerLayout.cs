/*
 * Abstract domain collection that leaves resolving names to addresses and back, listing
 * sub-domains and finding a domain by address to derived classes. Add and Remove are concrete here
 * and return false without changing any state.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor.Domains;
using System.Collections.Generic;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class FunctionSerializerServerLayout : DeploymentEventArgsServerLayout, IHasSubDomains, IGetsDomains
    {
        public abstract Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle);

        public abstract DomainName Lookup(Address address, List<string> fields);

        public abstract IEnumerable<Domain> SubDomains
        {
            get;
        }

        public abstract IEnumerable<Domain> ToggleMethod();

        public abstract IODevice.Arrangement Arrangement
        {
            get;
        }

        /// <summary>
        /// The redirection table in this program treats a null result as an unregistered address.
        /// </summary>
        public abstract Domain Get(Address address);

        public bool Add(Domain domain)
        {
            return false;
        }

        public bool Remove(Address address)
        {
            return false;
        }
    }
}
