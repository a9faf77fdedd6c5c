/*
 * Prints one table row per device, showing manufacturer and version details. Every column except
 * name reads from the device's ManufacturerVersionsHandler.LatestStatus. The columns are held in
 * two arrays that are handed to one static Tabulator, and Print passes the caller's verbose flag
 * straight to Tabulate.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal static class ManufacturerVersionsPrinter
    {
        /// <summary>
        /// Each Build call takes two selectors: first from a device to its latest status, then from
        /// that status to the cell value.
        /// </summary>
        private static readonly Tabulator<RoutingDevice> tabulator = new Tabulator<RoutingDevice>(new []
        {
            new ColumnDefinition<RoutingDevice>("name", new ColumnDefinition<RoutingDevice>.SelectValue(r => r.Names)),
            ColumnDefinition<RoutingDevice>.Build("model", (RoutingDevice r) => r.ManufacturerVersionsHandler.LatestStatus, (DeviceManufacturerVersionsStatus r) => r.ModelName),
            ColumnDefinition<RoutingDevice>.Build("manf", (RoutingDevice r) => r.ManufacturerVersionsHandler.LatestStatus, (DeviceManufacturerVersionsStatus r) => r.ManufacturerName)
        }, new []
        {
            ColumnDefinition<RoutingDevice>.Build("model ver", (RoutingDevice r) => r.ManufacturerVersionsHandler.LatestStatus, (DeviceManufacturerVersionsStatus r) => r.ModelVersionString),
            ColumnDefinition<RoutingDevice>.Build("manf id", (RoutingDevice r) => r.ManufacturerVersionsHandler.LatestStatus, (DeviceManufacturerVersionsStatus r) => r.ManufacturerId),
            ColumnDefinition<RoutingDevice>.Build("s/w", (RoutingDevice r) => r.ManufacturerVersionsHandler.LatestStatus, r => SoftwareVersion(r)),
            ColumnDefinition<RoutingDevice>.Build("f/w", (RoutingDevice r) => r.ManufacturerVersionsHandler.LatestStatus, r => FirmwareVersion(r)),
            ColumnDefinition<RoutingDevice>.Build("serial id", (RoutingDevice r) => r.ManufacturerVersionsHandler.LatestStatus, (DeviceManufacturerVersionsStatus r) => r.SerialId),
            ColumnDefinition<RoutingDevice>.Build("caps", (RoutingDevice r) => r.ManufacturerVersionsHandler.LatestStatus, (DeviceManufacturerVersionsStatus r) => r.Capabilities)
        });

        /// <summary>
        /// Joins the version and its build with one space; for example, version 4.1 and build 12
        /// give "4.1 12". A null part adds no text.
        /// </summary>
        private static object SoftwareVersion(DeviceManufacturerVersionsStatus status) => status.SoftwareVersion + " " + status.SoftwareVersionBuild;
        /// <summary>
        /// Same joining rule as SoftwareVersion, applied to the firmware version and its build.
        /// </summary>
        private static object FirmwareVersion(DeviceManufacturerVersionsStatus status) => status.FirmwareVersion + " " + status.FirmwareVersionBuild;

        public static void Print(IEnumerable<RoutingDevice> devices, bool verbose) => Console.WriteLine(tabulator.Tabulate(devices, verbose));
    }
}
