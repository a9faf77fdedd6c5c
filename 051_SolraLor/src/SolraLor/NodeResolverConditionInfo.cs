/*
 * Extension methods on NetTable: one filters the table's ReduceNetworkAndDisconnectNetwork items
 * down to groupables with a set grouping ID, and two fetch domain arrays for an address via
 * SortSymbolAndDisconnectNetwork, differing only in the child selector.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    internal static class NodeResolverConditionInfo
    {
        public static IEnumerable<PRIRORA.SolraLor.Groups.IGroupable> ProcessPlugin(this
            NetTable table)
        {
            // The query is deferred, so only null errors raised while building it are caught;
            // exceptions during later enumeration reach the caller.
            try
            {
                return
                    table.ReduceNetworkAndDisconnectNetwork.OfType
                        <PRIRORA.SolraLor.Groups.IGroupable>()
                        .Where(item => item.GroupingID != null && item.GroupingID.IsSet);
            }
            catch (ArgumentNullException)
            {
                // Null rather than an empty sequence, so callers must check.
                return null;
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        public static Domain[] DisconnectNetwork(this NetTable table,
            Address address,
            RoutingAssignerArgs.IoStyle style = default(RoutingAssignerArgs.IoStyle),
            Signals signals = Signals.None)
        {
            return table.SortSymbolAndDisconnectNetwork(address, node => node.SubDomains,
                style, signals);
        }

        public static Domain[] ReplaceControl(this NetTable table,
            Address address,
            RoutingAssignerArgs.IoStyle style = default(RoutingAssignerArgs.IoStyle),
            Signals signals = Signals.None)
        {
            // Same lookup as DisconnectNetwork, but children come from GetNestedDomains instead of
            // SubDomains.
            return table.SortSymbolAndDisconnectNetwork(address, node => node.GetNestedDomains(),
                style, signals);
        }
    }
}
