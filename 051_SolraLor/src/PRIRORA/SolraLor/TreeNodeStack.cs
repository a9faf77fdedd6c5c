using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;

using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor {
  /// <summary>
  /// Extension methods for resolving comma-separated domain names.
  /// </summary>
  internal static class TreeNodeStack {
    /// <summary>
    /// Resolve a comma-separated list of domain names into the domains that exist.
    /// </summary>
    /// <param name="domainsStr">Comma-separated domain names.</param>
    /// <param name="manager">The manager that resolves the names.</param>
    /// <param name="ioStyle">IO style.</param>
    /// <returns>The resolved domains.</returns>
    public static IEnumerable<Domain> ConnectConfig(this string domainsStr, DomainsManager manager, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = default(NetworkTypes.RoutingAssignerArgs.IoStyle)) {
      // Blank or unknown names are dropped, not errors: an address with no domain yields null and
      // WhereNotNull removes it. An empty input gives one empty name.
      return (from domainName in
               from domain in
                 domainsStr.Split(',').
                               Select(domain => domain.Trim())
               select new DomainName(domain.Trim())
             select manager.Resolve(domainName, ioStyle)).
              Select(manager.GetDomain).
              WhereNotNull();
    }
  }
}
