/*
 * Prints the sample-rate report behind the Devices command's samplerate switch, as a table with
 * one row per device. Each rate column reads the device's SampleRateHandler.LatestStatus and
 * formats one field of it. The current rate sits beside the name, followed by mode, pending new
 * rate and the available rates rendered with AsString.
 */
using System;
using System.Collections.Generic;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class SampleRatePrinter
    {
        /// <summary>
        /// Shared by all Print calls. The first list pairs the device name with the current rate,
        /// and the second adds mode, new rate and available rates.
        /// </summary>
        private static readonly Tabulator<RoutingDevice>
            tabulator =
                new Tabulator<RoutingDevice>(
                    new[]
                    {
                        new ColumnDefinition<RoutingDevice>
                            ("name",
                                device =>
                                    device
                                        .Names),
                        ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateStatus>
                            (
                                "current rate",
                                device => device
                                    .SampleRateHandler
                                    .LatestStatus,
                                state =>
                                    state.CurrentRate)
                    },
                    new[]
                    {
                        ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateStatus>
                            (
                                "mode",
                                device => device
                                    .SampleRateHandler
                                    .LatestStatus,
                                state => state.Mode
                            ),
                        ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateStatus>
                            (
                                "new rate",
                                device => device
                                    .SampleRateHandler
                                    .LatestStatus,
                                GetNewRate
                            ),
                        ColumnDefinition<RoutingDevice>.Build<DeviceSampleRateStatus>
                            (
                                "available rates",
                                device => device
                                    .SampleRateHandler
                                    .LatestStatus,
                                state => state.AvailableRates.AsString())
                    });

        /// <summary>
        /// A NewRate of zero is shown as an empty cell rather than "0", while any other value, for
        /// example 96000, is returned as is. The object return type lets one method yield either a
        /// string or the rate.
        /// </summary>
        private static object GetNewRate
        (
            DeviceSampleRateStatus status
        )
        {
            var newRate =
                status.NewRate;

            return newRate == 0
                ? string.Empty
                : newRate;
        }

        /// <summary>
        /// Asserts that the device sequence is non-null before tabulating it, then writes the
        /// finished table in one call.
        /// </summary>
        public static void Print
        (
            IEnumerable<RoutingDevice>  devices,
                bool      verbose
        )
        {
            PriroraAssert.Assert(devices != null, "allDevices != null");

            Console.WriteLine(
                SampleRatePrinter.tabulator.Tabulate(devices, verbose));
        }
    }
}
