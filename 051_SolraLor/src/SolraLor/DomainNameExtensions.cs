/*
 * Turns a comma-separated list of domain names into the Domain objects they resolve to, using the
 * given domains manager.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal static class DomainNameExtensions
    {
        /// <summary>
        /// Each piece is trimmed, wrapped in a DomainName, resolved to an address with ioStyle,
        /// then looked up with GetDomain, and null lookups are dropped; for "a, b" the names "a"
        /// and "b" are resolved. The query is lazy and repeats the resolution each time it is
        /// enumerated.
        /// </summary>
        public static IEnumerable<Domain> SplitDomains(this string domainNames, DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle))
        {
            return domainNames.Split(',')
                              .Select(n => n.Trim())
                              .Select(n => new DomainName(n.Trim()))
                              .Select(d => domainsManager.Resolve(d, ioStyle))
                              .Select(domainsManager.GetDomain)
                              .WhereNotNull();
        }
    }
}
