/*
 * Adds query helpers to NetTable. One keeps only the hosts that are groupable and have a set
 * grouping ID. The other two fetch the domains for an address through
 * ProcessClientAndExtractControl and differ only in whether each domain contributes its direct
 * sub-domains or its nested domains.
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

    internal static class NetTableExtensions
    {
        public static IEnumerable<IGroupable> GetGroupedHosts(this NetTable table)
        {
            try
            {
                // A null table raises NullReferenceException and a null Hosts collection raises
                // ArgumentNullException from OfType; both make the method return null instead of a
                // sequence. The filtering itself runs only when the result is enumerated.
                return table.Hosts.OfType<IGroupable>().Where(host => host.GroupingID != null && host.GroupingID.IsSet);
            }
            catch (ArgumentNullException)
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(false);
                return null;
            }
            catch (NullReferenceException)
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(false);
                return null;
            }
        }

        public static Domain[] GetDomainsWithSubDomains(this NetTable table, Address address, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle), Signals signals = Signals.None)
        {
            return table.ProcessClientAndExtractControl(address, domain => domain.SubDomains, ioStyle, signals);
        }

        public static Domain[] GetDomainsWithNestedDomains(this NetTable table, Address address, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle), Signals signals = Signals.None)
        {
            return table.ProcessClientAndExtractControl(address, domain => domain.GetNestedDomains(), ioStyle, signals);
        }
    }
}
