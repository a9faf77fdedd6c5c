/*
 * Registers the AUTOGAIN console command, which starts or stops one gain sweep programme over the
 * hosted stage box drivers. Options select devices by name and set the duration, step count and
 * gain bounds on a new MenuItemDictionary before it is started; the s switch stops the programme
 * instead. Only one programme exists at a time, held in the programme field until it is stopped.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.UtilsLib;
using ICommand = PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand;

namespace DanteStageBox.Driver
{
	[Export(typeof(ICommand))]
	internal sealed class SelectionLayout : ICommand
	{
		private const string CommandName = "AUTOGAIN";

		private const string CommandDescription = "Runs a programme of automatic gain change sweeps across specified Stageboxes";

		/// <summary>
		/// Each of these names is used both to register an argument and to look it up, so the two
		/// uses must stay identical.
		/// </summary>
		private const string DevicesArgument = "Devices";

		private const string StopArgument = "Stop";

		private const string DurationArgument = "Sweep duration ms";

		private const string StepsArgument = "TX period";

		private const string LowGainArgument = "Low gain";

		private const string HighGainArgument = "High gain";

		private MenuItemDictionary programme;

		/// <summary>
		/// Casts the host singleton to DevicesHost, which throws if it is of another type, and
		/// keeps only the ConditionInfo drivers; the list is evaluated again on each use.
		/// </summary>
		private IEnumerable<ConditionInfo> StageBoxes => ((DevicesHost)DanteDevicesHost.Instance).HostedDevices.OfType<ConditionInfo>();

		public void AddToLevel(CmdLevel level)
		{
			level.AddCmd(new Cmd(CommandName, CommandDescription, RunProgramme, new OptionalArgument(DevicesArgument, "Names of Stagebox devices whose gains are to be automated."), new SwitchArgument('s', StopArgument, "Stops any programme currently running."), new SwitchValueArgument('d', DurationArgument, "Duration, in ms, of each complete gain sweep."), new SwitchValueArgument('c', StepsArgument, "Number of steps during a sweep."), new SwitchValueArgument('l', LowGainArgument, "Low gain, in dB, to start each sweep at."), new SwitchValueArgument('h', HighGainArgument, "High gain, in dB, to sweep to and back down from.")));
		}

		private void RunProgramme(UserArgumentValues args)
		{
			if (args.ArgumentIsPresent(StopArgument))
			{
				StopProgramme();
				return;
			}
			// A non-null value means a programme was started and has not been stopped, so a second
			// start is refused.
			if (programme != null)
			{
				Console.WriteLine("Programme already underway.");
				return;
			}
			ConditionInfo[] array = GetRequestedDevices(args);
			if (array == null)
			{
				return;
			}
			Console.WriteLine("Using devices: {0}", array.Select((ConditionInfo device) => device.Name).AsString(false, true, " "));
			programme = new MenuItemDictionary(array);
			// The bounds are applied low first and high second, so on conflict the high value
			// wins: low 10 followed by high 5 leaves high at 5 and low at 4.
			if (args.GetInt32ValueForArgument(DurationArgument, out var value))
			{
				programme.FormatNetwork = (uint)value;
			}
			if (args.GetInt32ValueForArgument(StepsArgument, out var value2))
			{
				programme.UnregisterCommand = (uint)value2;
			}
			if (args.GetDoubleValueForArgument(LowGainArgument, out var value3))
			{
				programme.ListOptions = (float)value3;
			}
			if (args.GetDoubleValueForArgument(HighGainArgument, out var value4))
			{
				programme.HideDomain = (float)value4;
			}
			programme.SaveBuilder();
		}

		private void StopProgramme()
		{
			if (programme == null)
			{
				Console.WriteLine("No programme underway.");
				return;
			}
			programme.DisposeEditor();
			programme = null;
			Console.WriteLine("Programme stopped.");
		}

		private ConditionInfo[] GetRequestedDevices(UserArgumentValues args)
		{
			// Without a Devices argument, all hosted stage boxes are selected.
			if (!args.GetValueForArgument(DevicesArgument, out string value))
			{
				return StageBoxes.ToArray();
			}
			string[] array = (from name in value.Split(new char[1]
				{
					','
				})
				select name.Trim(new char[1]
				{
					' '
				})).ToArray();
			if (array.Length == 0)
			{
				Console.WriteLine("Unable to determine any device names.");
				return null;
			}
			Console.WriteLine("Using device names: {0}", array.AsString(false, true, " "));
			// Unknown names are dropped and duplicates are kept. With only A hosted, "A, A, B"
			// yields A twice, so A is set twice on each step. An empty result still starts a
			// programme.
			return array.Select((string name) => FindDevice(name)).WhereNotNull().ToArray();
		}

		private ConditionInfo FindDevice(string name)
		{
			// The match is exact and case-sensitive, and the first driver with that name is
			// returned.
			return StageBoxes.FirstOrDefault((ConditionInfo device) => device.Name == name);
		}
	}
}
