using System;
using System.Linq;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// This class provides a counting mechanism for the logicals sub-host IO-PRO-TC-Domain-Indices
    /// </summary>
    internal static class DomainIndexCounter
    {
        /// <summary>
        /// Returns the numeric index value that should be assigned to the newly registered io host
        /// </summary>
        /// <param name="domainsManager">The domains manager with jurisdiction over the io hosts</param>
        /// <param name="parentDomain">The domain whose sub-domain indices are examined</param>
        /// <returns>A mostly-unique index value for the io host.  Value may conflict with other io hosts, but will
        ///  try its best to avoid that.</returns>
        public static UInt16 GetNextSubDomainIndex(this DomainsManager domainsManager, Domain parentDomain)
        {
            var existingHostDomainIndices = domainsManager.GetSubDomains(parentDomain.Address).Select(z => z.Index).ToArray();
            // Returns the lowest unused index in 1..65534. For example, existing {1, 2, 4} gives
            // 3. If all are taken, FirstOrDefault yields 0, which callers must treat as "none
            // free".
            return Enumerable.Range(1, UInt16.MaxValue - 1).Select(z => (UInt16) z).Except(existingHostDomainIndices).FirstOrDefault();
        }
    }
}
