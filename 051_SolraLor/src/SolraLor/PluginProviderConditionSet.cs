/*
 * Extension methods on NetTable. One filters the table's hosts down to groupables with a set
 * grouping ID. The other two forward to InsertStubAndPublishAssistant and differ only in how each
 * context's domains are gathered. Those private selectors are passed as method groups, so the
 * callee decides when and for which contexts they run.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Groups;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;
    
    
    internal static class PluginProviderConditionSet
    {
        
        public static IEnumerable<IGroupable> HideEmulator(this NetTable table)
        {
            try
            {
                // Drops hosts that are not IGroupable, or whose GroupingID is null or unset. The
                // query is lazy, so only failures while building it reach the catches below, and
                // callers may get null instead of a sequence.
                return table.Hosts.OfType<IGroupable>().Where(c => c.GroupingID?.IsSet ?? false);
            }
            catch (ArgumentNullException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
            catch (NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
        }
        
        private static IEnumerable<Domain> GetSubDomains(MemoryContextConditionSet context)
        {
            return context.SubDomains;
        }
        
        public static Domain[] PublishAssistant(this NetTable table, Address address, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle), Signals signals = Signals.None)
        {
            // Selects each context's domains through its SubDomains property.
            return table.InsertStubAndPublishAssistant(address, GetSubDomains, ioStyle, signals);
        }
        
        private static IEnumerable<Domain> GetNestedDomains(MemoryContextConditionSet context)
        {
            return context.GetNestedDomains();
        }
        
        public static Domain[] DeleteStore(this NetTable table, Address address, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle), Signals signals = Signals.None)
        {
            // Same call as PublishAssistant, but domains come from GetNestedDomains().
            return table.InsertStubAndPublishAssistant(address, GetNestedDomains, ioStyle, signals);
        }
    }
}
