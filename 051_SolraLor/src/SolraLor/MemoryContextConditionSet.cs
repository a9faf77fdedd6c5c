using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Represents a layer of a network that has Domains
    /// </summary>
    internal interface MemoryContextConditionSet : IHasSubDomains, IGetsDomains
    {
        /// <summary>
        /// Adds a Domain to the network.  Returns true if successful.
        /// </summary>
        /// <param name="domain">A valid Domain.  Cannot be null.</param>
        bool Add(Domain domain);

        /// <summary>
        /// Removes the domain assigned to the address.  Returns true if successful.
        /// </summary>
        /// <param name="address">The address of the domain to remove.  Cannot be null.</param>
        bool Remove(Address address);
    }
}
