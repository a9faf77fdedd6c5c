using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Qualifies a greater level of structure introduced to the interface
    /// </summary>
    internal interface MenuItemSettingsActivityService : IHasSubDomains, IGetsDomains
    {
        /// <summary>
        /// Add or create the Domain as a child subdomain.
        /// </summary>
        /// <param name="domain">Domain to be added.</param>
        /// <returns>True if Domain was added or created, false if that Domain already existed.</returns>
        bool Add(Domain domain);

        /// <summary>
        /// Remove a subdomain.
        /// </summary>
        /// <param name="address">Address to be removed.</param>
        /// <returns>True if Domain was removed, false if this subdomain didn't exist.</returns>
        bool Remove(Address address);
    }
}
