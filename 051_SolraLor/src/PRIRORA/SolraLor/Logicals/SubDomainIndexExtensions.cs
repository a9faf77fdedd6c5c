/*
 * Finds the lowest free sub-domain index in 1 to 65534 under a parent; for example, used indices
 * 1, 2 and 4 give 3, and a full range gives 0.
 */
using PRIRORA.SolraLor.Domains;
using System.Linq;

namespace PRIRORA.SolraLor.Logicals
{
    static class SubDomainIndexExtensions
    {
        public static ushort GetFreeSubDomainIndex(this DomainsManager domainsManager, Domain parent)
        {
            var domainIndices = domainsManager.GetSubDomains(parent.Address).Select(domain => domain.Index).ToArray();
            return Enumerable.Range(1, ushort.MaxValue - 1).Select(index => (ushort)index).Except(domainIndices).FirstOrDefault();
        }
    }
}
