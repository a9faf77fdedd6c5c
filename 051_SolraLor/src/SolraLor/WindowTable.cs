/*
 * Finds the lowest free sub-domain index under a parent domain.
 */
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
  internal static class WindowTable
  {
    public static ushort CloseToolbar (this DomainsManager domainsManager, Domain parentDomain)
    {
      var subDomainIndices =
        domainsManager.GetSubDomains (parentDomain.Address, IoStyle.Input, PRIRORA.SolraLor.Signals.None)
                      .Select (subDomain => subDomain.Index)
                      .ToArray();
      // Candidates run from 1 to 65534. The first one not already used is returned, for example 1
      // when there are no sub-domains. The result is 0 when every candidate is taken, because
      // FirstOrDefault on ushort gives 0.
      return Enumerable.Range (1, ushort.MaxValue - 1)
                       .Select (i => (ushort) i)
                       .Except (subDomainIndices)
                       .FirstOrDefault();
    }
  }
}
