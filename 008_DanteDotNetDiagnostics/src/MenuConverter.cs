/*
 * Prints a table of routing devices with name, model and manufacturer columns, plus a second group
 * of columns for versions, manufacturer id, serial id and capabilities. Every column made with
 * Build first reads the device's ManufacturerVersionsHandler.LatestStatus and then projects one
 * field from that status. QuoteSolution hands the devices and its verbose flag straight to the
 * shared tabulator.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using DanteFacade.Routing;
using DanteDotNet.Routing;
using DanteDotNet.ConMon;
using DanteFacade.ConMon;
using DTxChan = DanteDeviceCommon.Channels.DTxChan;
using Route = DanteFacade.Routing.Route;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Category: Device;
	/// 
	/// Miscellaneous common device commands.
	/// </summary>
	internal static class MenuConverter
	{
		/// <summary>
		/// Displays full device bare bones info.
		/// </summary>
		private static readonly Tabulator<RoutingDevice> deviceTabulator = new Tabulator<RoutingDevice>(
			new ColumnDefinition<RoutingDevice>[]
			{
				new ColumnDefinition<RoutingDevice>("name", dev => dev.Names), 
				ColumnDefinition<RoutingDevice>.Build("model", dev => dev.ManufacturerVersionsHandler.LatestStatus, m => m.ModelName), 
				ColumnDefinition<RoutingDevice>.Build("manf", dev => dev.ManufacturerVersionsHandler.LatestStatus, m => m.ManufacturerName)
			}
			, new ColumnDefinition<RoutingDevice>[]
			{
				ColumnDefinition<RoutingDevice>.Build("model ver", dev => dev.ManufacturerVersionsHandler.LatestStatus, m => m.ModelVersionString),
				ColumnDefinition<RoutingDevice>.Build("manf id", dev => dev.ManufacturerVersionsHandler.LatestStatus, m => m.ManufacturerId), 
				ColumnDefinition<RoutingDevice>.Build("s/w", dev => dev.ManufacturerVersionsHandler.LatestStatus, GetSoftwareVersionForStatus),
				ColumnDefinition<RoutingDevice>.Build("f/w", dev => dev.ManufacturerVersionsHandler.LatestStatus, GetFirmwareVersionForStatus),
				ColumnDefinition<RoutingDevice>.Build("serial id", dev => dev.ManufacturerVersionsHandler.LatestStatus, m => m.SerialId),
				ColumnDefinition<RoutingDevice>.Build("caps", dev => dev.ManufacturerVersionsHandler.LatestStatus, m => m.Capabilities),
			});

		/// <summary>
		/// Joins the software version and build with a single space; for example, version "4.1" and
		/// build 7 give "4.1 7".
		/// </summary>
		private static object GetSoftwareVersionForStatus(DeviceManufacturerVersionsStatus status)
		{
			return status.SoftwareVersion + " " + status.SoftwareVersionBuild;
		}

		/// <summary>
		/// Uses the same format as the software column, built from the firmware version and its
		/// build.
		/// </summary>
		private static object GetFirmwareVersionForStatus(DeviceManufacturerVersionsStatus status)
		{
			return status.FirmwareVersion + " " + status.FirmwareVersionBuild;
		}

		/// <summary>
		/// Displays full device bare bones info.
		/// </summary>
		public static void QuoteSolution(IEnumerable<RoutingDevice> devices, bool verbose)
		{
			// The verbose flag is passed through unchanged to Tabulate, which receives both column
			// groups defined above.
			Console.WriteLine(MenuConverter.deviceTabulator.Tabulate(devices, verbose));
		}
	}
}
