/*
 * Prints a list of devices to the console using a static Tabulator with two groups of columns.
 * PrintDevices reports an empty list and stops. Otherwise it prints the count and then the table,
 * passing the caller's verbose flag to Tabulate.
 */
using PRIRORA.CmdInterp.OutputFormatting;
using System;
using DanteFacade.Browsing;

namespace PRIRORA.DanteDotNet.Diagnostics.Browsing
{
    public static class DevicesPrinter
    {
        /// <summary>
        /// Two column arrays: the first holds name, manufacturer and discovery time; the second
        /// holds default name, the IDs, router, refresh time and the lost and invalid flags.
        /// </summary>
        private static readonly Tabulator<Device> tabulator
            = new Tabulator<Device>(
                new[]
                {
                    new ColumnDefinition<Device>(
                        "name",
                        d => d.Name),
                    new ColumnDefinition<Device>(
                        "man",
                        d => d.ManufacturerIdCharsAsString),
                    new ColumnDefinition<Device>(
                        "discovery time",
                        d => d.InitialDiscoveryTime)
                },
                new[]
                {
                    new ColumnDefinition<Device>(
                        "default name",
                        d => d.DefaultName),
                    new ColumnDefinition<Device>(
                        "instance id",
                        d => d.DanteInstanceId),
                    new ColumnDefinition<Device>(
                        "model id",
                        d => d.ModelId),
                    new ColumnDefinition<Device>(
                        "conmon id",
                        d => d.ConMonVendorId),
                    new ColumnDefinition<Device>(
                        "router",
                        d =>
                        {
                            // A null or empty RouterInfo gives an empty cell rather than a stray "
                            // v" with a version. For example, RouterInfo "Router" with
                            // RouterVersion "1.2" gives "Router v1.2".
                            var name = d.RouterInfo;

                            return string.IsNullOrEmpty(name) ?
                                       string.Empty :
                                       string.Format("{0} v{1}", name, d.RouterVersion);
                        }),
                    new ColumnDefinition<Device>(
                        "refresh",
                        d => d.LastRefreshTime.ToLongTimeString()),
                    new ColumnDefinition<Device>(
                        "lost",
                        d => d.LostContact.ToYNString()),
                    new ColumnDefinition<Device>(
                        "invalid",
                        d => d.IsInvalidated.ToYNString())
                });

        public static void PrintDevices(
            Device[] devicesArray,
            bool verbose)
        {
            var number = devicesArray.Length;

            // An empty array prints "No devices." and returns before any count or table.
            if (number == 0)
            {
                Console.WriteLine(
                    "No devices.");
                return;
            }

            Console.WriteLine(
                "Number of devices: " + number);
            Console.WriteLine(
                tabulator.Tabulate(
                    devicesArray,
                    verbose));
        }
    }
}
