namespace PRIRORA.SolraLor.Domains
{
    /// <summary>
    /// Gets/modifies/observes <see cref="IGetsDomains"/>... and exposes references to the domains and their sub-domains.
    /// </summary>
    public interface IContainsDomains : IHasSubDomains, IGetsDomains
    {
        /// <summary>
        /// Adds a <see cref="Domain"/> to this instance's sub-domains.
        /// </summary>
        /// <param name="domain"><see cref="Domain"/> to add as a sub-domain.</param>
        /// <returns><see langword="true"/> if addition was entirely successful, otherwise <see langword="false"/>.</returns>
        bool Add(Domain domain);

        /// <summary>
        /// Removes a <see cref="Domain"/> from this instance's sub-domains (at any arbitrary level).
        /// </summary>
        /// <param name="address"><see cref="Address"/> referencing the <see cref="Domain"/> to be removed.</param>
        /// <returns><see langword="true"/> if removal was entirely successful, otherwise <see langword="false"/>.</returns>
        bool Remove(Address address);
    }
}
