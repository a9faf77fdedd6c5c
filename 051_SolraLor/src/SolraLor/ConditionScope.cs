/*
 * Implements ActionLoader as a read-only view. Subclasses supply only UpdateReference, Arrangement
 * and the lookup Get. The other members return fixed values: empty sequences, false,
 * Address.FullyMasked or DomainName.Blank.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal abstract class ConditionScope : ActionLoader
    {
        abstract public Domain UpdateReference { get; }
        abstract public IODevice.Arrangement Arrangement { get; }

        public IEnumerable<Domain> SubDomains
        {
            get
            {
                yield break;
            }
        }

        public IEnumerable<Domain> NestedDomains
        {
            get
            {
                yield break;
            }
        }

        /// <summary>
        /// AssistantService treats a null result here as an unregistered address and refuses to map
        /// it, so this lookup decides which redirections are accepted.
        /// </summary>
        abstract public Domain Get(Address address);

        /// <summary>
        /// Nothing is stored, so Get sees no added domain.
        /// </summary>
        public bool Add(Domain domain)
        {
            return false;
        }

        public bool Remove(Address address)
        {
            return false;
        }

        public Address Resolve(DomainName domainName)
        {
            return Address.FullyMasked;
        }

        public DomainName Lookup(Address address, List<string> fields)
        {
            return DomainName.Blank;
        }
    }
}
