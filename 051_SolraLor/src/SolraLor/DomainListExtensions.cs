/*
 * Turns a comma-separated list of domain names into the Domain objects known to a DomainsManager,
 * and silently drops any name that yields no domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal static class DomainListExtensions
    {
        [NotNull]
        public static IEnumerable<Domain> ToDomains([NotNull] this string domainNames, DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = 0)
        {
            // Example: "alpha, beta" splits into "alpha" and " beta", each trimmed and wrapped in
            // a DomainName. Each is then resolved to an address with ioStyle and mapped to a
            // Domain. Null domains are removed by WhereNotNull.
            return domainNames.Split(',')
                .Select(name => name.Trim())
                .Select(name => new DomainName(name.Trim()))
                .Select(name => domainsManager.Resolve(name, ioStyle))
                .Select(domainsManager.GetDomain)
                .WhereNotNull();
        }
    }
}
