namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    /// <summary>
    /// Object that holds domains which can be added and removed
    /// </summary>
    internal interface VectorTypeMemoryResolver : IHasSubDomains, IGetsDomains
    {
        /// <summary>The add.</summary>
        /// <param name="domain">the domain to add</param>
        /// <returns>Whether the domain was successfully added</returns>
        bool Add(Domain domain);

        /// <summary>The remove.</summary>
        /// <param name="address">the address of the domain being removed.</param>
        /// <returns>Whether the remove operation was successful.</returns>
        bool Remove(Address address);
    }
}
