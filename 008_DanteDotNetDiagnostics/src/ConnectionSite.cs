/*
 * Prints a table of routing devices with a name column and a preferred-master column, the latter
 * read from each device's latest clocking status. One shared tabulator receives the devices and
 * the verbose flag.
 */
using System;
using System.Collections.Generic;
using DanteFacade.Routing;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class ConnectionSite
    {
        private static readonly Tabulator<RoutingDevice> tabulator = new Tabulator<RoutingDevice>(
            new ColumnDefinition<RoutingDevice>("name", device => ((Device) device).Names),
            ColumnDefinition<RoutingDevice>.Build
            (
                "preferred master",
                device => device.ClockingStatusHandler.LatestStatus,
                status => (object) status.PreferredMaster
            )
        );

        public static void Print(IEnumerable<RoutingDevice> allDevices, bool verbose)
        {
            // A null device sequence is rejected before tabulating.
            PriroraAssert.Assert(allDevices != null, "allDevices != null");

            Console.WriteLine(tabulator.Tabulate(allDevices, verbose));
        }
    }
}
