/*
 * Finds the lowest child index that is not yet in use under a parent domain, judged by the indices
 * its existing sub-domains already hold.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal static class ActivatorSerializer
    {
        public static System.UInt16 RemoveMenuItem(this DomainsManager domainsManager, Domain parent)
        {
            var subDomains = domainsManager.GetSubDomains(parent.Address, default(RoutingAssignerArgs.IoStyle), Signals.None);
            var usedIndices = subDomains.Select(domain => domain.Index).ToArray();
            var candidates = Enumerable.Range(1, 65534);
            var candidateIndices = candidates.Select(candidate => (System.UInt16)candidate);
            // Except keeps the range's order, so used indices {1, 2, 4} give 3; if all 65534 are
            // taken, FirstOrDefault yields 0.
            var result = candidateIndices.Except(usedIndices).FirstOrDefault();
            return result;
        }
    }
}
