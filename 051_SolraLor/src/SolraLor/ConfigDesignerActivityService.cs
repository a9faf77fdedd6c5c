/*
 * Extension method that turns a comma-separated string of domain names into the matching Domain
 * objects through a DomainsManager.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal static class ConfigDesignerActivityService
    {
        public static IEnumerable<Domain> BuildMemory(
            this string domainNames,
            DomainsManager domainsManager,
            RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle))
        {
            // Each piece is trimmed and wrapped as a DomainName, resolved to an address with the
            // given ioStyle, then looked up as a Domain. Entries for which GetDomain returns null
            // are dropped by WhereNotNull, so the result can hold fewer items than there are
            // names.
            return domainNames
                .Split(',')
                .Select(name => name.Trim())
                .Select(name => new DomainName(name.Trim()))
                .Select(name => domainsManager.Resolve(name, ioStyle))
                .Select(domainsManager.GetDomain)
                .WhereNotNull();
        }
    }
}
