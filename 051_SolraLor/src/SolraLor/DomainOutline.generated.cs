/*
 * Extension methods on NetTable: one filters the table's hosts down to groupable items that have a
 * grouping ID set, and two forward to TestPageAndReplacePage with a selector that picks either the
 * direct sub-domains or all nested domains for an address.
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

    internal static class NetTableExtensions
    {
        public static IEnumerable<IGroupable> GetGroupedItems(this NetTable netTable)
        {
            try
            {
                // Keeps hosts that implement IGroupable and whose GroupingID is non-null and
                // reports IsSet; a null table or null host collection ends in one of the catches,
                // which asserts and returns null instead of throwing.
                return netTable.Hosts.OfType<IGroupable>().Where(j => j.GroupingID != null && j.GroupingID.IsSet);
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

        public static Domain[] GetSubDomains(
            this NetTable netTable,
            Address address,
            RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle),
            Signals signals = Signals.None)
        {
            // Takes the same arguments as GetAllNestedDomains, and only the selector differs: this
            // one takes the immediate SubDomains.
            return netTable.TestPageAndReplacePage(
                address,
                j => j.SubDomains,
                ioStyle,
                signals);
        }
        public static Domain[] GetAllNestedDomains(
            this NetTable netTable,
            Address address,
            RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle),
            Signals signals = Signals.None)
        {
            return netTable.TestPageAndReplacePage(
                address,
                j => HasSubDomainsExtensions.GetNestedDomains(j),
                ioStyle,
                signals);
        }
    }
}
