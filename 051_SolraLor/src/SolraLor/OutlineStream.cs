using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    static class OutlineStream
    {
        /// <summary>
        /// Finds an unused IO index that can be used to create a new domain in the given sub-host.
        /// </summary>
        /// <param name="subdomain">The subdomain where the new IO domain will be added.</param>
        /// <returns>An unused IO index corresponding to the concerned sub-host.</returns>
        public static ushort FindFreeIndex(this DomainsManager domainsManager, Domain subdomain)
        {
            // Any index already used by a sub-domain of the given domain is excluded, whatever its
            // IO style or signals.
            var existingIoIndices = domainsManager.GetSubDomains(subdomain.Address, RoutingAssignerArgs.IoStyle.None, Signals.None).Select(x => x.Index).ToArray();
            // Candidates run from 1 to 65534; if all are taken, FirstOrDefault returns 0, which
            // callers treat as no free index.
            var freeIndex = Enumerable.Range(1, 65534).Select(x => (ushort)x)
                            .Except(existingIoIndices).FirstOrDefault();
            return freeIndex;
        }
    }
}
