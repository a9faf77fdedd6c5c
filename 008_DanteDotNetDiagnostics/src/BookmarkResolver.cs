/*
 * Prints a table of routing devices' sample-rate state to the console. A single static Tabulator,
 * built once, holds two column groups. Each column reads either the device names or the
 * sample-rate handler's LatestStatus, and projects one field from it. GenerateAspect asserts that
 * its sequence is not null and then writes the tabulated text, with a heading when asked.
 */
using System;
using System.Collections.Generic;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class BookmarkResolver
    {
        /// <summary>
        /// Shows a zero NewRate as an empty cell, and any other rate, say 48000, is boxed and shown
        /// as is.
        /// </summary>
        private static object FormatNewRate(DeviceSampleRateStatus s)
        {
            var rate = s.NewRate;
            return rate == 0 ? string.Empty : rate as object;
        }

        /// <summary>
        /// Available rates are rendered by AsString with both of its flags false.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> __TheFormatter = new Tabulator<RoutingDevice>(
            // info
            new ColumnDefinition<RoutingDevice>[]
            {
                new ColumnDefinition<RoutingDevice>("name", d => d.Names),
                ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateStatus>(
                    "current rate",
                    d => d.SampleRateHandler.LatestStatus,
                    s => s.CurrentRate)
            },

            // device info
            new ColumnDefinition<RoutingDevice>[]
            {
                ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateStatus>(
                    "mode",
                    d => d.SampleRateHandler.LatestStatus,
                    s => s.Mode),
                ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateStatus>(
                    "new rate",
                    d => d.SampleRateHandler.LatestStatus,
                    FormatNewRate),
                ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateStatus>(
                    "available rates",
                    d => d.SampleRateHandler.LatestStatus,
                    s => s.AvailableRates.AsString(false, false))
            });

        public static void GenerateAspect(IEnumerable<RoutingDevice> tableData, bool heading)
        {
            PriroraAssert.Assert(tableData != null, "allDevices != null");

            // The heading flag is passed straight to Tabulate, and the whole table goes out in one
            // WriteLine.
            Console.WriteLine(__TheFormatter.Tabulate(tableData, heading));
        }
    }
}
