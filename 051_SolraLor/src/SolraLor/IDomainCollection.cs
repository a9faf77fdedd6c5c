using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Combines sub-domain access and domain lookup with adding and removing, where both operations
    /// report success instead of throwing.
    /// </summary>
    internal interface IDomainCollection : IHasSubDomains, IGetsDomains
    {
        /// <summary>
        ///   Adds the <see cref="Domain" />.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <returns>
        ///   <c>true</c> if the domain was added; otherwise, <c>false</c>.
        /// </returns>
        bool Add(Domain domain);

        /// <summary>
        ///   Removes the domain at the specified address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        ///   <c>true</c> if the specified address was removed; otherwise, <c>false</c>.
        /// </returns>
        bool Remove(Address address);
    }
}
