/*
 * Extends the domains manager to pick the lowest free index for a new sub-domain under a parent
 * domain.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal static class EmulatorInfoSymbolSite
    {
        public static ushort TogglePlugin(this DomainsManager domainsManager, Domain parentDomain)
        {
            ushort[] usedIds =
                domainsManager.GetSubDomains(parentDomain.Address, IoStyle.DoesNotMatter, Signals.None)
                    .Select(subDomain => subDomain.Index)
                    .ToArray();

            // Candidates run from 1 to 65534, so with 1, 2 and 4 in use the result is 3, and 0
            // when none is free.
            return Enumerable.Range(1, ushort.MaxValue - 1)
                .Select(i => (ushort) i)
                .Except(usedIds)
                .FirstOrDefault();
        }
    }
}
