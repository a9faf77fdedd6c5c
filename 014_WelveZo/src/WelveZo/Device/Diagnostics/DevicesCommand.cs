/*
 * Implements the "Devices" console command, which lists registered IxsaRio devices or, with the
 * components switch, the components of each device. Execute first narrows the devices by an
 * optional case-insensitive name fragment. Without a components value it hands them, sorted by
 * name, to DevicesPrinter. With one, PrintComponents works through each device in turn: it applies
 * an optional channel filter, then an ID fragment filter that "*" skips, then the offline-pending,
 * contract and unsync'd switch filters. Each set that survives is printed through
 * DeviceComponentsPrinter under a header naming the device and its context.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using DeviceRegistry = PRIRORA.WelveZo.Device.DeviceRegistry;
using PRIRORA.WelveZo.Device.Diagnostics;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.UtilsLib;

namespace WelveZo.Device.Diagnostics
{
	/// <summary>
	/// A behaviour for visualising registered ConMon devices.
	/// </summary>
	[Export(typeof (Command))]
	internal sealed class DevicesCommand : Command
	{
		#region MEMBERS ----------------------------------------------------

		private const String DeviceNameArgument = "device name";
		private const String NumberArgument = "number";
		private const String OfflinePendingArgument = "offline pending";
		private const String ContractuallyValidArgument = "contractually valid";
		private const String UnsyncedArgument = "unsync'd";
		private const String VerboseArgument = "verbose";
		private const String ComponentsArgument = "components";
		/// <summary>
		/// Giving this value to the components switch selects every component and bypasses the ID
		/// fragment match.
		/// </summary>
		private const String AllComponents = "*";

		#endregion

		#region CONSTRUCTOR ------------------------------------------------

		public DevicesCommand()
		{
		}

		#endregion

		#region Command ABSTRACT PROPERTIES ------------------------------------

		public override CmdBase BuildCmd
			=> new Cmd("Devices", "Print information about all known devices that implement PRIRORA ConMon Protocol.", Execute,
				new OptionalArgument(DeviceNameArgument, "Optional device name fragment to filter results by (case insensitive)."),
				new OptionalArgument(NumberArgument, "Optional channel number/index to filter by."),
				new SwitchValueArgument('c', ComponentsArgument, "Print information about components of devices rather than devices themselves by specifying a component ID fragment; use {0} to print all components.", AllComponents),
				new SwitchArgument('o', OfflinePendingArgument, "Filters by device components that have offline pending states."),
				new SwitchArgument('t', ContractuallyValidArgument, "Filters by device components that are included in the resolved contract."),
				new SwitchArgument('u', UnsyncedArgument, "Filters by device components for which the state is not sync'd."),
				new SwitchArgument('v', VerboseArgument, "Print verbose information instead of summaries."));

		#endregion

		#region IMPLEMENTATION ---------------------------------------------

		private void Execute(UserArgumentValues args)
		{
			var filter = new NameFragmentFilter();

			var devices = DeviceRegistry.Instance.AllDevices.OfType<IxsaRio>().AsEnumerable();
			// The name value lands straight in the filter's field, and ToArray runs the match once
			// so that later enumeration doesn't repeat it.
			if (args.GetValueForArgument(DeviceNameArgument, out filter.NameFragment))
			{
				devices = devices.Where(filter.Matches).ToArray();
			}
			String componentFilter;
			if (args.GetValueForArgument(ComponentsArgument, out componentFilter))
			{
				PrintComponents(devices, args, componentFilter);
				return;
			}
			// Devices are ordered by name with NaturalSortComparer.Ascending, and the presence of
			// the verbose switch is passed on as a flag.
			DevicesPrinter.Print(devices.OrderBy(device => device.Name, NaturalSortComparer.Ascending), args.ArgumentIsPresent(VerboseArgument));
		}

		private sealed class NameFragmentFilter
		{
			public String NameFragment;

			internal Boolean Matches(IxsaRio device)
			{
				// Both sides are lowercased on every call, so "AMP" and "amp" select the same
				// devices.
				return device.Name.ToLower().Contains(NameFragment.ToLower());
			}
		}

		private static void PrintComponents(System.Collections.Generic.IEnumerable<IxsaRio> devices, UserArgumentValues args, String componentFilter)
		{
			var filter = new ComponentFilter();
			filter.IdFragment = componentFilter;
			var verbose = args.ArgumentIsPresent(VerboseArgument);

			// The return value records whether a channel number was obtained; filter.Channel is
			// consulted only when it was.
			var hasChannelFilter = args.GetInt32ValueForArgument(NumberArgument, out filter.Channel);

			filter.OfflinePendingOnly = args.ArgumentIsPresent(OfflinePendingArgument);
			filter.ContractuallyValidOnly = args.ArgumentIsPresent(ContractuallyValidArgument);
			filter.UnsyncedOnly = args.ArgumentIsPresent(UnsyncedArgument);

			foreach (var device in devices)
			{
				var deviceName = device.Name;

				var componentsById = device.ComponentLookup.ComponentsById;

				IxsaRioComponent[] components;
				System.Collections.Generic.IEnumerable<IxsaRioComponent> channelFilteredComponents;
				if (!hasChannelFilter)
				{
					System.Collections.Generic.IEnumerable<IxsaRioComponent> allComponents = componentsById.Values;

					channelFilteredComponents = allComponents;
				}
				else
				{
					// Channel filtering uses the dictionary key's Channel; for example, with
					// number 3 only entries whose key has Channel 3 survive.
					channelFilteredComponents = componentsById.Where(filter.MatchesChannel).Select(c => c.Value);
				}
				components = channelFilteredComponents.ToArray();


				// The comparison is by string value, so only an exact "*" skips the ID match.
				if (filter.IdFragment != AllComponents)
				{
					components = components.Where(filter.MatchesIdFragment).ToArray();
				}

				if (components.Length == 0)
				{
					// This message appears when the channel or ID filter leaves nothing; when only
					// the switch filters below empty the list, the device is skipped with no
					// output.
					Console.WriteLine("Device \"{0}\" has no components as specified.\n", deviceName);

					continue;
				}

				// Each switch filter lets every component through when its switch is absent, so
				// together they act as a logical AND; with -o and -u, only components both pending
				// offline and not synchronised remain.
				var filteredComponents = components
						.Where(filter.MatchesOfflinePending)
						.Where(filter.MatchesContractuallyValid)
						.Where(filter.MatchesUnsynced)
						.ToArray();

				if (filteredComponents.Length == 0)
				{
					continue;
				}

				// Casting Context to Object lets ?? fall back to the string "no context" when it
				// is null, since both operands then share a type.
				Console.WriteLine("Components of {0} ({1}):\n", deviceName, (Object) device.Context ?? "no context");
				DeviceComponentsPrinter.Print(filteredComponents, verbose);
			}
		}

		private sealed class ComponentFilter
		{
			public Int32 Channel;
			public String IdFragment;
			public Boolean OfflinePendingOnly;
			public Boolean ContractuallyValidOnly;
			public Boolean UnsyncedOnly;

			internal Boolean MatchesChannel(System.Collections.Generic.KeyValuePair<ComponentId, IxsaRioComponent> entry)
			{
				return entry.Key.Channel == Channel;
			}

			internal Boolean MatchesIdFragment(IxsaRioComponent component)
			{
				var parameterId = component.Id.ParameterId;
				// Matching is done on the text of the ParameterId, lowercased on both sides; a
				// fragment "Gain" matches any parameter id whose text contains "gain" in any case.
				return parameterId.ToString().ToLower().Contains(IdFragment.ToLower());
			}

			internal Boolean MatchesOfflinePending(IxsaRioComponent component)
			{
				return !OfflinePendingOnly || component.HasOfflineRequestedState;
			}

			internal Boolean MatchesContractuallyValid(IxsaRioComponent component)
			{
				return !ContractuallyValidOnly || component.IsContractuallyValid;
			}

			internal Boolean MatchesUnsynced(IxsaRioComponent component)
			{
				return !UnsyncedOnly || !component.StateIsSynchronised;
			}
		}

		#endregion
	}
}
