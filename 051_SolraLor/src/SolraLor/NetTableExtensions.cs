/*
 * Adds query helpers to NetTable. One filters the table's hosts down to groupable ones whose
 * grouping ID is set. The other two pass the address, I/O style and signals to
 * ListNetworkAndSaveStream, each with a selector for sub-domains or nested domains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Groups;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal static class NetTableExtensions {
        public static IEnumerable<IGroupable> GetGroupedHosts(this NetTable table) {
            try {
                // Where is deferred, so the catches below only see failures raised while building
                // the query, such as a null table or a null Hosts; failures during later
                // enumeration reach the caller.
                return table.Hosts.OfType<IGroupable>().Where(host => host.GroupingID != null && host.GroupingID.IsSet);
            } catch (ArgumentNullException) {
                PriroraAssert.Assert(false);
                return null;
            } catch (NullReferenceException) {
                PriroraAssert.Assert(false);
                return null;
            }
        }

        public static PRIRORA.SolraLor.Domains.Domain[] ListSubDomains(this NetTable table, Address address, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.None, Signals signals = Signals.None) { return table.ListNetworkAndSaveStream(address, n => n.SubDomains, ioStyle, signals); }

        public static PRIRORA.SolraLor.Domains.Domain[] ListNestedDomains(this NetTable table, Address address, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.None, Signals signals = Signals.None) { return table.ListNetworkAndSaveStream(address, n => n.GetNestedDomains(), ioStyle, signals); }
    }
}
