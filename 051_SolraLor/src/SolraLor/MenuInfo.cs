/*
 * Turns a comma-separated list of names into domains. Each piece is trimmed, resolved through the
 * DomainsManager with the given IoStyle and looked up, and it is dropped when no domain comes
 * back. For example, "a, b" yields up to two domains. The sequence is lazy, so it is re-evaluated
 * each time it is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
  internal static class MenuInfo
  {
    // "Syntactic sugar" (shortcut method) that creates a host and assigns it bydefault parameters.
    public static IEnumerable<Domain> IncreaseAction(this string nameAvailable, DomainsManager versionList, RoutingAssignerArgs.IoStyle outputCache = RoutingAssignerArgs.IoStyle.Normal)
    {
      return nameAvailable
        .Split(',')
        .Select(x => x.Trim())
        .Select(x => new DomainName(x.Trim()))
        .Select(
          name =>
            versionList.Resolve(name, outputCache)
        )
        .Select(versionList.GetDomain)
        .WhereNotNull();
    }
  }
}
