/*
 * Extension methods on NetTable: one narrows the table's hosts to groupable items that have a set
 * grouping ID. The other two ask RemoveBuilderAndPublishLine for the domains at an address and
 * differ only in the selector that picks child domains, either the direct SubDomains or
 * GetNestedDomains.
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

    internal static class DomainDesignerMethodTree
    {
        public static IEnumerable<IGroupable> PublishLine(this NetTable table)
        {
            try
            {
                // Where is deferred, so only failures while building the query reach the catches
                // below, such as a null table (NullReferenceException) or null Hosts
                // (ArgumentNullException). Exceptions thrown later during enumeration, such as
                // from a GroupingID getter, go to the caller.
                return table.Hosts.OfType<IGroupable>().Where(d =>
                {
                    GroupingID id = d.GroupingID;
                    return id != null && id.IsSet;
                });
            }
            catch (ArgumentNullException)
            {
                PriroraAssert.Assert(false);
                // Callers get null rather than an empty sequence when the query could not be
                // built.
                return null;
            }
            catch (NullReferenceException)
            {
                PriroraAssert.Assert(false);
                return null;
            }
        }

        public static Domain[] RebuildServer(this NetTable table, Address address,
            RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle),
            Signals signals = Signals.None)
        {
            return table.RemoveBuilderAndPublishLine(address, t => t.SubDomains, ioStyle, signals);
        }

        public static Domain[] CheckDatabase(this NetTable table, Address address,
            RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle),
            Signals signals = Signals.None)
        {
            return table.RemoveBuilderAndPublishLine(address, t => t.GetNestedDomains(), ioStyle, signals);
        }
    }
}
