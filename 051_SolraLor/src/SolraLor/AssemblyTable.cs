/*
 * An abstract PaneQueue whose enumeration, add, remove, resolve and lookup members do no work:
 * both domain sequences are empty, Add and Remove report false, and Resolve and Lookup return
 * fixed values. Subclasses supply RegisterNetwork, Arrangement and the per-address Get.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal abstract class AssemblyTable : PaneQueue
    {
        public IEnumerable<Domain> SubDomains { get { yield break; } }

        public IEnumerable<Domain> NestedDomains { get { yield break; } }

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

        /// <summary>
        /// fields is neither read nor filled.
        /// </summary>
        public DomainName Lookup(Address address, List<string> fields)
        {
            return DomainName.Blank;
        }

        public abstract Domain RegisterNetwork { get; }

        public abstract IODevice.Arrangement Arrangement { get; }

        public abstract Domain Get(Address address);
    }
}
