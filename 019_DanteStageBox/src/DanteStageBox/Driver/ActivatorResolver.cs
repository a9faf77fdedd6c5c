/*
 * Provides a console command that runs or stops one gain-sweep programme at a time across Stagebox
 * devices. The programme field is the shared state: it is non-null while a programme runs, Execute
 * refuses to create a second one, and StopProgramme calls NavigateFile and then clears the field.
 * Execute checks the stop switch first. Otherwise it picks the target devices, creates a
 * ConditionConverter for them, copies over any numeric options the user gave, and calls
 * BatchBuildOptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.DanteStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
	/// <summary>
	/// The MEF export lets composition find this command as an ICommand, and the [Import] below
	/// fills devicesHost at that time.
	/// </summary>
	[Export(typeof(ICommand))]
	internal sealed class ActivatorResolver : PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand, PRIRORA.DanteDotNet.Diagnostics.ICommand
	{
		private const string CommandName = "AUTOGAIN";
		private const string CommandDescription = "Runs a programme of automatic gain change sweeps across specified Stageboxes";
		private const string DevicesArgument = "Devices";
		private const string StopArgument = "Stop";
		private const string SweepDurationArgument = "Sweep duration ms";
		private const string TxPeriodArgument = "TX period";
		private const string LowGainArgument = "Low gain";
		private const string HighGainArgument = "High gain";
		[Import]
		private DevicesHost devicesHost;
		/// <summary>
		/// Null means no programme is underway; this is the only record of the running programme.
		/// </summary>
		private ConditionConverter programme;

		// ICommand implimentation

		public void AddToLevel(CmdLevel level)
		{
			level.AddCmd(new Cmd(CommandName, CommandDescription, Execute,
				new OptionalArgument(DevicesArgument, "Names of Stagebox devices whose gains are to be automated."),
				new SwitchArgument('s', StopArgument, "Stops any programme currently running."),
				new SwitchValueArgument('d', SweepDurationArgument, "Duration, in ms, of each complete gain sweep."),
				new SwitchValueArgument('c', TxPeriodArgument, "Number of steps during a sweep."),
				new SwitchValueArgument('l', LowGainArgument, "Low gain, in dB, to start each sweep at."),
				new SwitchValueArgument('h', HighGainArgument, "High gain, in dB, to sweep to and back down from.")));
		}

		// implementation

		private IEnumerable<ToolboxLayout> Stageboxes
		{
			// Re-queried on each access, so it reflects whatever devices are hosted at that
			// moment.
			get { return devicesHost.HostedDevices.OfType<ToolboxLayout>(); }
		}

		private void Execute(UserArgumentValues args)
		{
			// The stop switch takes priority, so all other arguments are ignored when it is given.
			if (args.ArgumentIsPresent(StopArgument))
			{
				StopProgramme();
				return;
			}
			if (programme != null)
			{
				Console.WriteLine("Programme already underway.");
				return;
			}
			var layouts = GetTargetDevices(args);
			// Null means GetTargetDevices has already printed why no device list could be formed.
			if (layouts == null)
			{
				return;
			}

			Console.WriteLine("Using devices: {0}", layouts.Select(GetDeviceName).AsString(false));
			// The field is assigned before the options are applied, so it is already set for the
			// rest of Execute.
			programme = new ConditionConverter(layouts);

			int intValue;
			// Each option is copied only when present and parsed; otherwise the new object keeps
			// whatever value it was created with.
			if (args.GetInt32ValueForArgument(SweepDurationArgument, out intValue))
			{
				programme.QuotePciture = (uint)intValue;
			}
			if (args.GetInt32ValueForArgument(TxPeriodArgument, out intValue))
			{
				programme.ChangeFile = (uint)intValue;
			}
			double doubleValue;
			if (args.GetDoubleValueForArgument(LowGainArgument, out doubleValue))
			{
				// Gain values are parsed as double and narrowed to float.
				programme.OrderDeployment = (float)doubleValue;
			}
			if (args.GetDoubleValueForArgument(HighGainArgument, out doubleValue))
			{
				programme.ViewRegistry = (float)doubleValue;
			}
			programme.BatchBuildOptions();
		}

		private void StopProgramme()
		{
			if (programme == null)
			{
				Console.WriteLine("No programme underway.");
				return;
			}
			// The field is cleared only after NavigateFile returns, which lets a later Execute
			// start a new programme.
			programme.NavigateFile();
			programme = null;
			Console.WriteLine("Programme stopped.");
		}

		private ToolboxLayout[] GetTargetDevices(UserArgumentValues args)
		{
			string userList;
			if (!args.GetValueForArgument(DevicesArgument, out userList))
			{
				// With no Devices argument, every hosted Stagebox is targeted.
				return Stageboxes.ToArray();
			}

			// Example: "SB1, SB2" splits into "SB1" and " SB2", which trim to "SB1" and "SB2".
			var deviceNames = userList.Split(',').Select(TrimSpaces).ToArray();
			if (deviceNames.Length == 0)
			{
				Console.WriteLine("Unable to determine any device names.");
				return null;
			}
			Console.WriteLine("Using device names: {0}", deviceNames.AsString(false));

			// Names with no matching device become null and are dropped here. Matching is exact
			// and case-sensitive, and the first device with that name wins.
			var result = deviceNames.Select(FindDevice).WhereNotNull().ToArray();
			return result;
		}

		private static string GetDeviceName(ToolboxLayout device)
		{
			return device.Name;
		}

		// trims whitespace
		private static string TrimSpaces(string name)
		{
			// Only the space character is removed, from both ends.
			return name.Trim(' ');
		}

		private ToolboxLayout FindDevice(string name)
		{
			return Stageboxes.FirstOrDefault(device => device.Name == name);
		}
	}
}
