using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using DanteFacade.Routing;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Grouped set of some functions to output diagnostic information about devices to the CLI.
    /// </summary>
    internal static class DevicePrinter
    {
        /// <summary>
        /// The sync column reads ClockSource from the device's latest clocking status.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> Tabulator =
            new Tabulator<RoutingDevice>(new ColumnDefinition<RoutingDevice>[]
                {
                    new ColumnDefinition<RoutingDevice>("name", device => device.Names),
                    ColumnDefinition<RoutingDevice>.Build("sync to external",
                        device => device.ClockingStatusHandler.LatestStatus,
                        status => status.ClockSource)
                });

        /// <summary>
        /// Prints devices to standard output as a tabulated list.
        /// </summary>
        /// <param name="allDevices">enumerable of devices to print</param>
        public static void Print(IEnumerable<RoutingDevice> allDevices, bool verbose)
        {
            // A null enumerable fails the assertion rather than printing an empty table.
            PriroraAssert.Assert(allDevices != null, "allDevices != null");
            System.Console.WriteLine(Tabulator.Tabulate(allDevices, verbose));
        }
    }
}
