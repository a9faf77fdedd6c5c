/*
 * Extension methods on NetTable. One filters the table's hosts down to groupable items whose
 * grouping ID is set. Two others call ProcessDomain, differing only in the selector that picks
 * which domains to take from each holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    internal static class ToolboxHelperPaneEditor
    {
        public static IEnumerable<IGroupable> ListDomain(this NetTable netTable)
        {
            try
            {
                // The query is deferred and returned unevaluated, so the catches below only cover
                // exceptions raised while building it, such as a null netTable or a null Hosts
                // passed to OfType; exceptions during later enumeration reach the caller.
                return netTable.Hosts.OfType<IGroupable>()
                            .Where(groupable => groupable.GroupingID != null && groupable.GroupingID.IsSet);
            }
            catch (ArgumentNullException)
            {
                // Should only happen if the context (netTable) has not been initialized
                PriroraAssert.Assert(false);
                // After the assert, callers get null rather than an empty sequence.
                return null;
            }
            catch (NullReferenceException)
            {
                // Should only happen if the context (netTable) has not been initialized
                PriroraAssert.Assert(false);
                return null;
            }
        }

        public static Domain[] SplitFunction(this NetTable netTable, Address address, IoStyle ioStyle = default(IoStyle), Signals signals = Signals.None)
        {
            // Takes only SubDomains from each holder, whereas ConnectDevice takes
            // GetNestedDomains(); address, ioStyle and signals pass through unchanged.
            return netTable.ProcessDomain(address, domainHolder => domainHolder.SubDomains, ioStyle, signals);
        }

        public static Domain[] ConnectDevice(this NetTable netTable, Address address, IoStyle ioStyle = default(IoStyle), Signals signals = Signals.None)
        {
            return netTable.ProcessDomain(address, domainHolder => domainHolder.GetNestedDomains(), ioStyle, signals);
        }
    }
}
