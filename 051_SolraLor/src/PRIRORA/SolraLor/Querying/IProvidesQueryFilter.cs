namespace PRIRORA.SolraLor.Querying
{
    /// <summary>
    /// Determines whether a domain or string should be filtered.
    /// </summary>
    public interface IProvidesQueryFilter
    {
        /// <summary>
        /// Determines whether a domain or string should be filtered.
        /// </summary>
        /// <param name="queryFilters">The query filters to use for filtering.</param>
        /// <param name="domain">The domain to test.</param>
        /// <returns><see langword="true"/> if the domain should be filtered, otherwise <see langword="false"/>.</returns>
        bool ShouldFilterDomain(QueryFilters queryFilters, Domains.Domain domain);
    }
}
