/*
 * Prints a table of routing devices showing their manufacturer and version details, all read from
 * each device's latest manufacturer-versions status. One static tabulator is built once with the
 * column set and reused by Print. Print passes it the devices and the verbose flag and writes the
 * result to the console.
 */
using System;
using System.Collections.Generic;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal static class DeviceSet
    {
        /// <summary>
        /// Columns come in two groups: an array holding name, model and manufacturer, then five
        /// more columns passed one by one. How the two groups relate to the verbose flag is decided
        /// inside Tabulator. Every column except name reads the same LatestStatus and then selects
        /// one field from it.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> tabulator = new Tabulator<RoutingDevice>(
            new[]
            {
                new ColumnDefinition<RoutingDevice>("name", device => ((Device) device).Names),
                ColumnDefinition<RoutingDevice>.Build<DeviceManufacturerVersionsStatus>
                (
                    "model",
                    device => device.ManufacturerVersionsHandler.LatestStatus,
                    status => status.ModelName
                ),
                ColumnDefinition<RoutingDevice>.Build<DeviceManufacturerVersionsStatus>
                (
                    "manf",
                    device => device.ManufacturerVersionsHandler.LatestStatus,
                    status => status.ManufacturerName
                )
            },
            ColumnDefinition<RoutingDevice>.Build<DeviceManufacturerVersionsStatus>
            (
                "model ver",
                device => device.ManufacturerVersionsHandler.LatestStatus,
                status => status.ModelVersionString
            ),
            ColumnDefinition<RoutingDevice>.Build<DeviceManufacturerVersionsStatus>
            (
                "manf id",
                device => device.ManufacturerVersionsHandler.LatestStatus,
                status => status.ManufacturerId
            ),
            ColumnDefinition<RoutingDevice>.Build<DeviceManufacturerVersionsStatus>
            (
                "s/w",
                device => device.ManufacturerVersionsHandler.LatestStatus,
                status => status.SoftwareVersion + " " + status.SoftwareVersionBuild
            ),
            ColumnDefinition<RoutingDevice>.Build<DeviceManufacturerVersionsStatus>
            (
                "f/w",
                device => device.ManufacturerVersionsHandler.LatestStatus,
                status => status.FirmwareVersion + " " + status.FirmwareVersionBuild
            ),
            ColumnDefinition<RoutingDevice>.Build<DeviceManufacturerVersionsStatus>
            (
                "serial id",
                device => device.ManufacturerVersionsHandler.LatestStatus,
                status => status.SerialId
            ),
            ColumnDefinition<RoutingDevice>.Build<DeviceManufacturerVersionsStatus>
            (
                "caps",
                device => device.ManufacturerVersionsHandler.LatestStatus,
                status => status.Capabilities
            )
        );

        public static void Print(IEnumerable<RoutingDevice> allDevices, bool verbose)
        {
            // Tabulate receives the sequence directly, and the whole table is written in one
            // console write.
            Console.WriteLine(tabulator.Tabulate(allDevices, verbose));
        }
    }
}
