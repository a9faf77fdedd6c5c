namespace PRIRORA.SolraLor.Domains
{
    using System.Collections.Generic;
    using NetworkTypes;

    /// <summary>
    /// Gets domains including their sub-domains.
    /// </summary>
    public interface IHasSubDomains : IGetsDomains
    {
        /// <summary>
        /// Enumerable collection of sub-domains.
        /// </summary>
        IEnumerable<Domain> SubDomains { get; }

        /// <summary>
        /// Returns the arrangement of the sub-domains.
        /// </summary>
        NetworkTypes.IODevice.Arrangement ArrangementOfSubDomains { get; }
    }
}
