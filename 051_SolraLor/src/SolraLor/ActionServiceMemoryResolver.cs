/*
 * Extension methods on NetTable that pick out the groupable entries with a set grouping ID and
 * look up domain arrays for an address. JoinDirectory and LoadEditor both call
 * DisconnectLineAndJoinDirectory with the same address, I/O style and signals, and differ only in
 * the child selector they pass.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Groups;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal static class ActionServiceMemoryResolver
    {
        public static IEnumerable<IGroupable> ProcessIcon(this NetTable netTable)
        {
            try
            {
                // The Where filter runs lazily when the caller enumerates the result. Entries with
                // a null GroupingID or an unset one are skipped.
                return netTable.TestStreamAndJoinDirectory.OfType<IGroupable>().Where(groupable => groupable.GroupingID != null &&
                                                                                                    groupable.GroupingID.IsSet);
            }
            catch (ArgumentNullException)
            {
                // A null table or a null source lands here. The caller gets null, not an empty
                // sequence.
                PriroraAssert.Assert(false);
                return null;
            }
            catch (NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
        }

        public static Domain[] JoinDirectory(this NetTable netTable, Address address, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.CACHE_FIRST, Signals signals = Signals.None)
        {
            return netTable.DisconnectLineAndJoinDirectory(address, f => f.SubDomains, ioStyle, signals);
        }

        public static Domain[] LoadEditor(this NetTable netTable, Address address, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.CACHE_FIRST, Signals signals = Signals.None)
        {
            // Same lookup as JoinDirectory, except each domain's GetNestedDomains() result is used
            // instead of its SubDomains.
            return netTable.DisconnectLineAndJoinDirectory(address, f => f.GetNestedDomains(), ioStyle, signals);
        }
    }
}
