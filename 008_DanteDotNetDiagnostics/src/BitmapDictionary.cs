/*
 * Prints a sample-rate summary of routing devices to the console. A single Tabulator, built once
 * in a static field, defines two column arrays whose cells are read from each device's
 * SampleRateHandler.LatestStatus. AddWindow hands it the devices and the verbose flag and writes
 * the text Tabulate returns.
 */
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class BitmapDictionary
    {
        private static readonly Tabulator<RoutingDevice>
            sampleRateTable =
                new Tabulator<RoutingDevice>(
                    new[]
                    {
                        new ColumnDefinition<RoutingDevice>("name", device => device.Names),
                        ColumnDefinition<RoutingDevice>.Build(
                            "current rate", device => device.SampleRateHandler.LatestStatus,
                            status => status.CurrentRate, null)
                    },
                    new[]
                    {
                        ColumnDefinition<RoutingDevice>.Build(
                            "mode", device => device.SampleRateHandler.LatestStatus,
                            status => status.Mode, null),
                        ColumnDefinition<RoutingDevice>.Build(
                            "new rate", device => device.SampleRateHandler.LatestStatus, GetNewRate, null),
                        ColumnDefinition<RoutingDevice>.Build(
                            "available rates",
                            device => device.SampleRateHandler.LatestStatus,
                            status => status.AvailableRates.AsString(false, false, ","), null)
                    });

        /// <summary>
        /// Turns a zero NewRate into an empty string so the new rate cell is blank rather than 0.
        /// Any other value, e.g. 48000, is returned as the boxed uint.
        /// </summary>
        private static object GetNewRate(DeviceSampleRateStatus status)
        {
            uint newRate = status.NewRate;

            if (newRate == 0)
                return string.Empty;

            return newRate;
        }

        public static void AddWindow(IEnumerable<RoutingDevice> devices, bool verbose)
        {
            // Nothing is cached, so each call formats the devices as they are at that moment.
            Console.WriteLine(sampleRateTable.Tabulate(devices, verbose));
        }
    }
}
