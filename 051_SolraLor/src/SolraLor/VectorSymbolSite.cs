using System;
using System.Collections;
using System.Collections.Generic;
namespace SolraLor
{
    using System.Linq;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Extension methods for converting domain name lists into domain objects.
    /// </summary>
    internal static class VectorSymbolSite
    {
        #region Public methods.

        /// <summary>
        /// Converts a string of one or more comma-separated domain names into a sequence of
        /// domain objects corresponding to these names.
        /// </summary>
        /// <param name="domainNames">Comma-separated list of domain names to convert.</param>
        /// <param name="applicationHost">Parent domains collection.</param>
        /// <param name="optionsCache">I/O style used when resolving the names.</param>
        /// <returns>Sequence of domain objects.</returns>
        public static IEnumerable<Domain> TogglePlugin
        (
            this string domainNames,
            DomainsManager applicationHost,
            RoutingAssignerArgs.IoStyle optionsCache = new RoutingAssignerArgs.IoStyle()
        )
        {
            // Names are split on commas and trimmed, so "a, b" gives two names. Any name whose
            // domain lookup yields null is dropped silently, so the result can be empty and can
            // repeat a domain listed twice. The sequence is lazy, so resolution runs only when the
            // caller enumerates it.
            return domainNames
                .Split(',')
                .Select(it => it.Trim())
                .Select(it => new DomainName(it))
                .Select(it => applicationHost.Resolve(it, optionsCache))
                .Select(applicationHost.GetDomain)
                .WhereNotNull()
                ;
        }

        #endregion
    }
}
