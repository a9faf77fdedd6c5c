using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using DanteFacade.Routing;
using DanteDotNet.Routing;
using DanteDotNet.ConMon;
using UtilsLib.Diagnostics;
using DanteFacade;
using Delegate = System.Delegate;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Category: Diagnostics;
	/// 
	/// Displays the flag count properties of devices.
	/// </summary>
	internal static class MenuItemStream
	{
		private static readonly Tabulator<FlagCount> flagTabulator =
			new Tabulator<FlagCount>(
				new ColumnDefinition<FlagCount>("flag", flag => flag.FlagName),
				new ColumnDefinition<FlagCount>("count", flag => flag.Count));

		#region Properties
		/// <summary>
		/// Displays the flag count properties of devices
		/// </summary>
		public static void JoinPlugin(IEnumerable<RoutingDevice> devices, bool detailed, bool reset)
		{
			foreach (RoutingDevice device in devices)
			{
				// One row per DeviceChangeFlag value, in enum order, including flags with a zero
				// count.
				var groups = Enum.GetValues(typeof(DeviceChangeFlag))
					.Cast<object>()
					.Select(f => new FlagCount(f.ToString()) { Count = device.ChangeFlagCount((DeviceChangeFlag)f) });

				Console.WriteLine(string.Format("Statistics for device : {0}", device.DebugName));

				// Tabulate may walk the lazy query here, so counts are read at print time, before
				// any reset below.
				Console.WriteLine(flagTabulator.Tabulate(groups, false));

				// The reset comes after printing, so the shown counts are the ones cleared; the
				// next run counts from there.
				if (reset)
					device.ResetChangeFlagDiagnosticCounts();
			}
		}

		/// <summary>
		/// Count of a single device change flag.
		/// </summary>
		private class FlagCount
		{
			#region Public Properties

			/// <summary>
			/// Name of Flag.
			/// </summary>
			private readonly string flagName;

			/// <summary>
			/// Flag Count.
			/// </summary>
			private uint count;

			/// <summary>
			/// Name of Flag.
			/// </summary>
			public FlagCount(string flagName)
			{
				this.flagName = flagName;
			}

			/// <summary>
			/// FlagName.
			/// </summary>
			public string FlagName
			{
				get
				{
					return flagName;
				}
			}

			/// <summary>
			/// Flag Count.
			/// </summary>
			public uint Count
			{
				get { return count; }
				set { count = value; }
			}
			#endregion
		}
		#endregion
	}
}
