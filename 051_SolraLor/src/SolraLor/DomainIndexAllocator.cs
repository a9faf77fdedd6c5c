/*
 * Finds the lowest index from 1 to 65534 that no sub-domain of the parent already uses. For
 * example, used indices {1, 2, 4} give 3. When every index is taken it returns 0, because
 * FirstOrDefault yields the default ushort.
 */
namespace SolraLor
{
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Linq;

internal static class DomainIndexAllocator
{
  public static ushort FindFreeIndex(this DomainsManager domains, Domain parent)
  {
    ushort[] usedIndices = domains.GetSubDomains(parent.Address, RoutingAssignerArgs.IoStyle.LocalIn, Signals.None).Select<Domain, ushort>((Domain domain) => domain.Index).ToArray<ushort>();
    return Enumerable.Range(1, 65534).Select<int, ushort>((int index) => (ushort) index).Except<ushort>((IEnumerable<ushort>) usedIndices).FirstOrDefault<ushort>();
  }
}
}
