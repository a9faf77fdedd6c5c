/*
 * Implements a console command that turns auto-validation of buffered transmissions on or off for
 * PRIRORA ConMon devices, either for every registered device or only for those whose name contains
 * a given fragment. Execute reads the optional device fragment and the mandatory boolean state,
 * then picks the target devices from the registry. It applies the state to each device's TX buffer
 * and prints a line per device.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Device;
using DeviceRegistry = PRIRORA.WelveZo.Device.DeviceRegistry;
using PRIRORA.WelveZo.Diagnostics;

namespace WelveZo.Device.Diagnostics
{
	/// <summary>
	/// Exported as a MEF Command part, so a composition container that imports Command can pick it
	/// up.
	/// </summary>
	[Export(typeof (Command))]
	internal sealed class AutoValidateCommand : Command
	{
		#region MEMBERS ----------------------------------------------------

		private const String DeviceArgument = "device";
		private const String StateArgument = "state";

		#endregion

		#region CONSTRUCTOR ------------------------------------------------

		public AutoValidateCommand()
		{
		}

		#endregion

		#region Command ABSTRACT PROPERTIES ------------------------------------

		public override CmdBase BuildCmd
			=> new Cmd("AutoVALidate", "Auto Validate PRIRORA ConMon devices after sending buffered messages.", Execute,
				new MandatoryArgument(StateArgument, "Boolean state to be applied: true starts auto-validation; false stops auto-validation."),
				new OptionalArgument(DeviceArgument, "Part name (case-insensitive) of the device to configure. (Otherwise applied to ALL devices)"));

		#endregion

		#region IMPLEMENTATION ---------------------------------------------

		private void Execute(UserArgumentValues args)
		{
			var filter = new DeviceNameFilter();

			String deviceName = null;

			filter.NameFragment = null;

			if (args.ArgumentIsPresent(DeviceArgument)
			    && args.GetValueForArgument(DeviceArgument, out deviceName))
			{
				// The fragment is lowercased once here because DeviceNameFilter.Matches lowercases
				// only the device name; for example "Amp" becomes "amp" and matches a device named
				// "Stage-AMP-2".
				filter.NameFragment = deviceName.ToLower();
			}

			Boolean state;

			// When no boolean state is obtained, the command stops before any device is touched.
			if (!args.GetBoolValueForArgument(StateArgument, out state))
			{
				return;
			}

			IxsaRio[] devices;

			if (filter.NameFragment != null)
			{
				devices = DeviceRegistry.Instance.AllDevices.OfType<IxsaRio>()
					.Where(filter.Matches)
					.ToArray();

				// With a fragment given but no device matching, nothing is changed and the name as
				// typed, not lowercased, is echoed back.
				if (devices.Length == 0)
				{
					Console.WriteLine("Failed to resolve \"{0}\" to a device.", deviceName);

					return;
				}
			}
			else
			{
				devices = DeviceRegistry.Instance.AllDevices.OfType<IxsaRio>().ToArray();
			}

			foreach (var device in devices)
			{
				device.TxBuffer.SetAutoValidateDevice(state);
				Console.WriteLine("Set Auto Validation state to {0} for {1}.", state, device);
			}
		}

		private sealed class DeviceNameFilter
		{
			public String NameFragment;

			internal Boolean Matches(IxsaRio device)
			{
				return device.Name.ToLower().Contains(NameFragment);
			}
		}

		#endregion
	}
}
