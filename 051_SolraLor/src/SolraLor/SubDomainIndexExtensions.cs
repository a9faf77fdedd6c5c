/*
 * Finds the lowest sub-domain index that is not yet used under a domain.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal static class SubDomainIndexExtensions
    {
        public static ushort GetFreeSubDomainIndex(this DomainsManager domainsManager, Domain domain)
        {
            var registeredSubDomainIndices =
                domainsManager.GetSubDomains(domain.Address, RoutingAssignerArgs.IoStyle.Source, Signals.None)
                              .Select(sd => sd.Index)
                              .ToArray();

            // Candidates run from 1 to 65534. With used indices {1, 2, 4} the result is 3. If
            // every candidate is taken, FirstOrDefault returns 0.
            return Enumerable.Range(1, ushort.MaxValue - 1)
                             .Select(id => (ushort) id)
                             .Except(registeredSubDomainIndices)
                             .FirstOrDefault();
        }
    }
}
