/*
 * Finds the lowest unused sub-domain index from 1 to 65534 under a parent domain; with 1 and 3
 * taken it returns 2, and if all are taken FirstOrDefault yields 0.
 */
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal static class DomainsManagerExtensions
    {
        public static ushort GetFreeSubDomainIndex([NotNull] this DomainsManager domainsManager,
            [NotNull] Domain parentDomain)
        {
            var takenIndexes = domainsManager.GetSubDomains(parentDomain.Address).Select(x => x.Index).ToArray();
            return Enumerable.Range(1, 0xFFFE)
                .Select(System.Convert.ToUInt16)
                .Except(takenIndexes)
                .FirstOrDefault();
        }
    }
}
