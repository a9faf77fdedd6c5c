/*
 * Finds the lowest child index still free under a parent domain, counting only its hardware-input
 * sub-domains.
 */
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;


namespace SolraLor
{
    internal static class NetworkLayoutRegistryTree
    {
        //
        // Methods
        //
        public static ushort DetachBookmark(this DomainsManager domainsManager, Domain parent )
        {
            Domain[] local = domainsManager.GetSubDomains(parent.Address, IoStyle.HardwareInput, Signals.None);
            ushort[] usedIndices = local.Select( GetIndex ).ToArray();
            // Candidates run from 1 to 65534; with used indices {1,2,4} this yields 3, and when
            // all are used FirstOrDefault returns 0.
            return Enumerable.Range(1, 65534).Select(ToIndex).Except(usedIndices).FirstOrDefault();
        }
        private static ushort GetIndex(Domain domain) { return domain.Index; }

        private static ushort ToIndex(int value) { return (ushort)value; }
    }
}
