/*
 * Adds a string extension that resolves a comma-separated list of domain names to the Domain
 * objects a DomainsManager holds.
 */
namespace PRIRORA.SolraLor.Domains
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NetworkTypes;
    using UtilsLib;

    internal static class Extensions
    {
        /// <summary>
        /// Each comma-separated piece is trimmed, resolved with the given io style, then looked up,
        /// and null lookups are dropped. Nothing is resolved until the result is enumerated, for
        /// example " a, b" gives the names "a" and "b".
        /// </summary>
        public static IEnumerable< Domain > ResolveDomains(
            this string input, DomainsManager manager, NetworkTypes.RoutingAssignerArgs.IoStyle io = NetworkTypes.RoutingAssignerArgs.IoStyle.None)
        {
            var stream = input.Split(',');

            return
                stream
                    .Select(str => str.Trim())
                    .Select(str => new DomainName(str))
                    .Select(d => manager.Resolve(d, io))
                    .Select(manager.GetDomain)
                    .WhereNotNull();
        }
    }
}
