/*
 * Prints one table row per device, giving its names and, under the "sync to external" heading, the
 * ClockSource of its latest clocking status.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class SyncToExternalPrinter
    {
        private static readonly Tabulator<RoutingDevice> tabulator = new Tabulator<RoutingDevice>(new ColumnDefinition<RoutingDevice>("name", new ColumnDefinition<RoutingDevice>.SelectValue(r => r.Names)), ColumnDefinition<RoutingDevice>.Build("sync to external", (RoutingDevice r) => r.ClockingStatusHandler.LatestStatus, (ClockingStatus r) => r.ClockSource));

        public static void Print(IEnumerable<RoutingDevice> devices, bool verbose)
        {
            // Requires a non-null sequence before anything is tabulated.
            PriroraAssert.Assert(devices != null, "allDevices != null");
            Console.WriteLine(tabulator.Tabulate(devices, verbose));
        }
    }
}
