/*
 * A read-only NetworkOptions base. Instead of throwing, it reports refusal through return values.
 * Add and Remove return false, both domain sequences are empty, Resolve yields Address.FullyMasked
 * and Lookup yields DomainName.Blank. Subclasses supply OpenActivator, Arrangement and Get.
 */
namespace SolraLor
{
    using PRIRORA.NetworkTypes;
    
    using System.Collections.Generic;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    /// <summary>
    /// Basic read-only implementation of <see cref="NetworkOptions"/>.
    /// </summary>
    internal abstract class DriveDictionary : NetworkOptions
    {
        public abstract Domain OpenActivator { get; }

        public IEnumerable<Domain> SubDomains
        {
            get
            {
                // yield break makes the getter return a new empty sequence rather than null.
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

        public bool Add(Domain domain)
        {
            return false;
        }

        public abstract IODevice.Arrangement Arrangement { get; }

        public bool Remove(Address address)
        {
            return false;
        }

        public abstract Domain Get(Address address);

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
