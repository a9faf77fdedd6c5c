using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using NetIoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SolraLor
{
    /// <summary>
    /// Convenience class for all interface extension methods related to domains management
    /// </summary>
    internal static class FileLoaderConditionInfo
    {
        /// <summary>
        /// Gets a new, valid, registrable index, from 1 to 65534 inclusive, for a new child of the specified parent domain
        /// </summary>
        /// <param name="manager">The manager with which to resolve valid domain indices</param>
        /// <param name="parent">The parent domain for which to resolve an index</param>
        /// <returns>The registrable index, or 0 when no index is available</returns>
        public static ushort ProcessPlugin(this DomainsManager manager, Domain parent)
        {
            // Collects the indices of the parent's existing children across all styles, with no
            // signal filtering.
            UInt16[] registeredIndices = manager.GetSubDomains(parent.Address, default(NetIoStyle), Signals.None)
                .Select(domain => domain.Index)
                .ToArray();

            // The candidates run from 1 to 65534. FirstOrDefault returns 0 once all are taken, and
            // 0 is never a valid index, which makes it the "none available" result.
            return (Enumerable.Range(1, 65534)
                        .Select(value => (UInt16) value)).Except(registeredIndices)
                .FirstOrDefault();
        }
    }
}
