/*
 * Extension that turns a comma-separated list such as "a, b" into the domains named "a" and "b".
 * Each name is resolved to an address with the given ioStyle and then looked up, and names without
 * a domain are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal static class PartitionHelperDatabaseEditor
    {
        public static IEnumerable<Domain> RegisterTreeNode(this string domainNames, DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle))
        {
            // The query is lazy, so names are resolved again on every enumeration.
            return domainNames.Split(',')
                    .Select(part => part.Trim())
                    .Select(domainName => new DomainName(domainName.Trim()))
                    .Select(domainName => domainsManager.Resolve(domainName, ioStyle))
                    .Select(address => domainsManager.GetDomain(address))
                    .WhereNotNull();
        }
    }
}
