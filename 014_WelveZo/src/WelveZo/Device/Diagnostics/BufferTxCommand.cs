/*
 * Implements a console command that starts or stops TX buffering on ConMon devices chosen by exact
 * name. Execute reads both mandatory arguments and finds every registered IxsaRio whose name
 * equals the given one. It calls StartBuffering or StopBuffering on each such device's TX buffer,
 * passing this command instance, and then reports success or failure per device.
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
	[Export(typeof (Command))]
	internal sealed class BufferTxCommand : Command
	{
		#region MEMBERS ----------------------------------------------------

		private const String DeviceArgument = "device";
		private const String StateArgument = "state";

		#endregion

		#region CONSTRUCTOR ------------------------------------------------

		public BufferTxCommand()
		{
		}

		#endregion

		#region Command ABSTRACT PROPERTIES ------------------------------------

		public override CmdBase BuildCmd
			=> new Cmd("BUFFERTX", "Configures TX buffering on PRIRORA ConMon devices.", Execute,
				new MandatoryArgument(DeviceArgument, "Exact name (case-sensitive) of the device to configure."),
				new MandatoryArgument(StateArgument, "Boolean state to be applied: true starts TX buffering; false stops buffering and causes all buffered data to be transmitted."));

		#endregion

		#region IMPLEMENTATION ---------------------------------------------

		private void Execute(UserArgumentValues args)
		{
			var filter = new ExactNameFilter();

			// The device name is written straight into the filter's field, so Matches sees it with
			// no extra copy.
			if (!args.GetValueForArgument(DeviceArgument, out filter.Name))
			{
				return;
			}

			Boolean state;

			if (!args.GetBoolValueForArgument(StateArgument, out state))
			{
				return;
			}

			var devices = DeviceRegistry.Instance.AllDevices
				.OfType<IxsaRio>()
				.Where(filter.Matches)
				.ToArray();

			if (devices.Length == 0)
			{
				Console.WriteLine("Failed to resolve \"{0}\" to a device.", filter.Name);

				return;
			}

			foreach (var device in devices)
			{
				var txBuffer = device.TxBuffer;
				// The buffer call returns whether it succeeded; a false result is only reported,
				// and the loop still goes on to the remaining devices.
				var succeeded = state ? txBuffer.StartBuffering(this) : txBuffer.StopBuffering(this);
				Console.WriteLine("{0} set TX buffering state to {1} for {2}.", succeeded ? "Successfully " : "Failed to ", state, device);
			}
		}

		private sealed class ExactNameFilter
		{
			public String Name;

			internal Boolean Matches(IxsaRio device)
			{
				// String.Equals does an ordinal, case-sensitive comparison, so "Amp1" does not
				// match "amp1"; a null name on either side matches only another null.
				return String.Equals(device.Name, Name);
			}
		}

		#endregion
	}
}
