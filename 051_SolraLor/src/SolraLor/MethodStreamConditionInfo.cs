/*
 * Turns a comma-separated string of domain names into the domains they resolve to through a
 * DomainsManager, dropping names that yield no domain. The query is lazy, so resolution runs again
 * on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal static class MethodStreamConditionInfo
    {
        public static IEnumerable<Domain> ProcessPlugin(this string names, DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle))
        {
            // Each piece is trimmed, resolved with the given ioStyle and then passed to GetDomain.
            // For example, " a.b , c" yields the names "a.b" and "c", and any null domain is
            // filtered out.
            return names
                .Split(',')
                .Select(name => name.Trim())
                .Select(name => new DomainName(name.Trim()))
                .Select(domainName => domainsManager.Resolve(domainName, ioStyle))
                .Select(domainsManager.GetDomain)
                .WhereNotNull();

        }
    }
}
