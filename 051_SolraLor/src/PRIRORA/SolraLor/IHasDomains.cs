using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Combines sub-domain and domain lookup with adding and removing domains; Add takes a domain
    /// and Remove takes its address.
    /// </summary>
    internal interface IHasDomains : IHasSubDomains, IGetsDomains
    {
        /// <summary>Adds a domain.</summary>
        /// <param name="domain">The domain to add.</param>
        bool Add(Domain domain);

        /// <summary>Removes a domain.</summary>
        /// <param name="address">The address of the domain to remove.</param>
        bool Remove(Address address);
    }
}
