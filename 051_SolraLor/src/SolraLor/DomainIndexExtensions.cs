/*
 * Finds the lowest sub-domain index not yet used under a given domain.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal static class DomainIndexExtensions
    {
        public static ushort GetFreeSubDomainIndex([NotNull] this DomainsManager domainsManager, [NotNull] Domain domain)
        {
            var usedIndices = domainsManager.GetSubDomains(domain.Address).Select(subDomain => subDomain.Index).ToArray();

            // Candidates run from 1 through 65534. With used indices {1, 2, 4} the result is 3.
            // When every candidate is taken, FirstOrDefault yields 0, which callers must treat as
            // "no free index".
            return Enumerable.Range(1, ushort.MaxValue - 1).Select(index => (ushort)index).Except(usedIndices).FirstOrDefault();
        }
    }
}
