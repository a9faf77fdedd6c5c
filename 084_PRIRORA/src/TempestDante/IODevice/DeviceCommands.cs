/*
 * Two console commands for Dante IO devices. Devices prints the hosted Dante drivers, optionally
 * filtered by a name fragment, and prints verbose detail when its switch is given. Purge removes
 * devices that aren't online through the imported Purger, either one by name or all at once.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Destruction;
using PRIRORA.TempestDante.IODevice.Diagnostics;

namespace TempestDante.IODevice
{
	/// <summary>
	/// Implementations of the Devices console command.
	/// </summary>
	[SuppressMessage ("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
	[Export (typeof (IDeviceCommand))]
	internal sealed class DevicesDeviceCommand : IDeviceCommand
	{
		private const string nameArgument = "name";
		private const string verboseArgument = "verbose";

		public DevicesDeviceCommand () : base () { }

		public CmdBase BuildCmd ()
		{
			return new Cmd ("Devices", "Print information about Dante IO device drivers.", PrintDevices, new OptionalArgument (nameArgument, "Optional device name fragment to filter results by (case insensitive)."), new SwitchArgument ('v', verboseArgument, "Display verbose information about Dante IO devices instead of a basic summary."));
		}

		[SuppressMessage ("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Console command must catch all exceptions.")]
		[SuppressMessage ("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void PrintDevices (UserArgumentValues arguments)
		{
			// OfType drops hosted devices that aren't DanteDeviceDriver before any filtering.
			var drivers = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver> ();
			string nameFilter;
			if (arguments.GetValueForArgument (nameArgument, out nameFilter))
			{
				// Both the fragment and each driver name are lowered, which makes the match
				// case-insensitive: the fragment "MIC" matches a driver named "Stage Mic 2".
				nameFilter = nameFilter.ToLower ();
				drivers = drivers.Where (driver => driver.Name.ToLower ().Contains (nameFilter));
			}
			// The query is deferred until here, so the filter runs once against the hosted devices
			// as they are at this moment. An empty result prints a message instead of calling the
			// printer.
			var found = drivers.ToArray ();
			if (found.Length == 0)
				Console.WriteLine ("No devices found.");
			else
				DanteDeviceDriversPrinter.Print (found, arguments.ArgumentIsPresent (verboseArgument));
		}
	}

	/// <summary>
	/// Command that purges Dante devices that aren't online.
	/// </summary>
	[Export (typeof (IDeviceCommand))]
	internal sealed class PurgeDeviceCommand : IDeviceCommand
	{
		/// <summary>
		/// This field is filled by composition after construction.
		/// </summary>
		[Import] private Purger purger;

		public PurgeDeviceCommand () : base () { }

		public const string CommandName = "Purge";
		public static readonly OptionalArgument DeviceNameArgument = new OptionalArgument ("deviceName", "Optional name of a device, which may be full or partial.");
		public const string CommandDescription = "Removes Dante devices that aren't online from the local system.";

		public CmdBase BuildCmd ()
		{
			return new Cmd (CommandName, CommandDescription, RunPurge, DeviceNameArgument);
		}

		[SuppressMessage ("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Console command must catch all exceptions.")]
		[SuppressMessage ("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void RunPurge (UserArgumentValues arguments)
		{
			string deviceName;
			// A supplied deviceName, full or partial, selects a purge by name. Without it, every
			// device that isn't online is targeted.
			if (arguments.GetValueForArgument (DeviceNameArgument.Name, out deviceName))
				PurgeByName (deviceName);
			else
				PurgeAllNotOnline ();
		}

		[SuppressMessage ("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void PurgeByName (string deviceName)
		{
			string purgedName;
			// A zero return is reported as a failure. Otherwise the purgedName filled in by the
			// purger is echoed.
			if (purger.PurgeDevicesByName (deviceName, out purgedName) == 0)
				Console.WriteLine ("Failed to purge \"{0}\" from the system.", deviceName);
			else
				Console.WriteLine ("Purged {0}.", purgedName);
		}

		[SuppressMessage ("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void PurgeAllNotOnline ()
		{
			// The count picks the wording: 0 gives the no-devices message, 1 prints "Purged 1
			// device." and 3 prints "Purged 3 devices."
			int purgedCount = purger.PurgeAllDevicesNotOnline ();
			if (purgedCount == 0)
				Console.WriteLine ("No devices could be purged at the present time.");
			else
				Console.WriteLine ("Purged {0} device{1}.", purgedCount, purgedCount > 1 ? "s" : string.Empty);
		}
	}
}
