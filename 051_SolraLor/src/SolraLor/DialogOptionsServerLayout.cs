/*
 * Finds the lowest free child index under a parent domain by collecting the indices of its current
 * sub-domains and taking the first candidate that is not in use.
 */
namespace SolraLor
{
    using System;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;

    internal static class DialogOptionsServerLayout
    {
        public static ushort SearchPartition(this DomainsManager domainsManager, Domain parent)
        {
            ushort[] usedIndices;

            usedIndices = domainsManager.GetSubDomains(parent.Address, default(PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle), Signals.None).Select(GetIndex).ToArray();
            // Candidates run from 1 to 65534; with children at 1, 2 and 4 the result is 3, and 0
            // comes back when every candidate is taken.
            return Enumerable.Range(1, ushort.MaxValue - 1).Select(ToIndex).Except(usedIndices).FirstOrDefault();
        }

        static ushort GetIndex(Domain domain)
        {
            return domain.Index;
        }

        static ushort ToIndex(int value)
        {
            return (ushort)value;
        }
    }
}
