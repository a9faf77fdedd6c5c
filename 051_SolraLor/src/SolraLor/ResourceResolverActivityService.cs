using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
  /// <summary>
  /// Provides one static extension method that can be employed to find the lowest available index
  /// that can be assigned to a slot within the containing sub-host domainObjects space.
  /// </summary>
  internal static class ResourceResolverActivityService
  {
    /// <summary>
    /// Extension method providing support for finding the lowest available index
    /// that can be assigned to a slot within the containing sub-host domain space.
    /// </summary>
    /// <param name="domainsManager">The <see cref="DomainsManager"/> holding the registered domains.</param>
    /// <param name="slotHost">The <see cref="SubHost"/> domain instance within which
    /// the lowest available index is to be found.</param>
    /// <returns>
    /// Provides a value (&lt;= 65534) 
    /// representing the lowest available slot index or zero in the event there are no
    /// available indices.
    /// </returns>
    public static ushort BuildMemory(this DomainsManager domainsManager, Domain slotHost)
    {
      // Assumes at least one Domain instance with span greater than zero and spanOffset zero.
      var inUse = // In use indices
        domainsManager.GetSubDomains(slotHost.Address, RoutingAssignerArgs.IoStyle.Dynamic, Signals.None).Select(domain => domain.Index).ToArray();
      // Candidates run from 1 to 65534, and the first index not in use wins; for example, with 1,
      // 2 and 4 in use, the result is 3. Zero means every index is taken, because FirstOrDefault
      // returns the ushort default.
      return // Lowest not in use index is result
        Enumerable.Range(1, 65534).Select(index => (ushort)index).Except(inUse).FirstOrDefault();
    }
  }
}
