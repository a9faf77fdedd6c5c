using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;

namespace PRIRORA.DanteDotNet.Diagnostics.Routing
{
	/// <summary>
	/// Provides methods for printing information about RX channels.
	/// </summary>
	public static class RxChannelsPrinter
	{
		// Tabulator print information about RX channels in a nicely formatted fashion.
		private static readonly Tabulator<RxChannel> tabulator
			= new Tabulator<RxChannel>(new[]
                                   {
                                       new ColumnDefinition<RxChannel>("num", c => c.Index + 1),
                                       new ColumnDefinition<RxChannel>("name", c => c.DebugName),
                                       new ColumnDefinition<RxChannel>("subscription", c => c.SubscriptionName)
                                   }, new[]
                                   {
                                       new ColumnDefinition<RxChannel>("latency", c => $"{c.SubscriptionLatency}ms"),
                                       new ColumnDefinition<RxChannel>("muted", c => c.MuteStatus.ToCheckMarkString()),
                                       new ColumnDefinition<RxChannel>("formats", c => c.Formats),
                                       new ColumnDefinition<RxChannel>("sub status", GetSubscriptionStatus),
                                       new ColumnDefinition<RxChannel>("raw name", c => c.Name)
                                   });

		/// <summary>
		/// A default status is shown as an empty cell instead of printing the default enum value.
		/// </summary>
		private static object GetSubscriptionStatus(RxChannel channel)
		{
			DanteFacade.RxStatus status = channel.SubscriptionStatus;
			if (status == default(DanteFacade.RxStatus)) { return null; }
			return status;
		}

		/// <summary>
		/// Given an array of RX channels prints those RX channels.
		/// </summary>
		public static void Print(IEnumerable<RxChannel> rxChannels, bool verbose)
		{
			// Only an assertion guards these arguments; a null value would otherwise fail inside
			// the tabulator or the loop.
			PriroraAssert.Assert(rxChannels != null);
			Console.WriteLine(tabulator.Tabulate(rxChannels, verbose));
		}

		/// <summary>
		/// Given a device this method prints that device's RX channels.
		/// </summary>
		public static void Print(RoutingDevice device, bool verbose)
		{
			PriroraAssert.Assert(device != null);
			Console.WriteLine("Receive channels of \"{0}\":", device.Names);
			// Prints every channel of the device, subscribed or not, beneath a heading that names
			// the device.
			Print(device.DeviceRxChannels.AllChannels, verbose);
		}

		/// <summary>
		/// Given an array of devices prints that array.
		/// </summary>
		public static void Print(RoutingDevice[] allDevices, bool verbose)
		{
			PriroraAssert.Assert(allDevices != null);
			// Each device prints its own heading and table one after another; an empty array
			// prints nothing.
			foreach (RoutingDevice device in allDevices)
			{
				Print(device, verbose);
			}
		}
	}
}
