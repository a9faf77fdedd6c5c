/*
 * Two LINQ extensions turn a sequence of snapshotted hosts into lookup structures used during
 * loading.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Snapshotting;
using Domains = PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal static class SolutionTypeConditionInfo
    {
        #region Methods

        /// <summary>
        /// Hosts with no Host are skipped and each remaining one maps to its own clone; a repeated
        /// SnapshottedHost makes ToDictionary throw.
        /// </summary>
        public static Dictionary<SnapshottedHost, Domains.Host> ProcessPlugin(this IEnumerable<SnapshottedHost> activeManager)
        {
            return activeManager
                .Where(h => h.Host != null)
                .ToDictionary(h => h, h => h.BuildCloneOfHost());
        }

        /// <summary>
        /// Keys are each resolved host's snapshot HostID; two resolved hosts sharing a HostID make
        /// ToDictionary throw.
        /// </summary>
        public static PaneConditionInfo DisconnectNetwork(this IEnumerable<SnapshottedHost> activeManager, Domains.DomainsManager wrapperSet)
        {
            return new PaneConditionInfo(activeManager
                .Where(h => h.IsResolved)
                .ToDictionary(h => h.Host.Address.HostID, h => h.RegisteredHostId), wrapperSet);
        }

        #endregion Methods
    }
}
