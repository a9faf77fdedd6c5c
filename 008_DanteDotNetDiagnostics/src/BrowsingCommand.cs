/*
 * Builds a "Browsing" command level with four subcommands and hands it to a parent level. Devices
 * narrows a device sequence step by step and prints it once. Rediscover and Restart send a browser
 * request whose callback writes success or failure to the console. Summary delegates to a printer.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Exported as ICommand for MEF composition; its only public action is AddToLevel.
	/// </summary>
	[Export(typeof(ICommand))]
	internal sealed class BrowsingCommand : ICommand
	{
		private readonly CmdLevel level;

		public BrowsingCommand()
		{
			// Each Cmd getter builds a fresh Cmd, so the level holds the one instance of each that
			// is read here.
			level = new CmdLevel("Browsing", "Browsing commands");
			level.AddCmd(new DevicesCommand().Cmd);
			level.AddCmd(new RediscoverCommand().Cmd);
			level.AddCmd(new RestartCommand().Cmd);
			level.AddCmd(new SummaryCommand().Cmd);
		}

		public void AddToLevel(CmdLevel cmdLevel)
		{
			// The whole Browsing level is added as one nested entry, so its subcommands sit
			// beneath it rather than directly in cmdLevel.
			cmdLevel.AddCmd(level);
		}
	}

	internal class DevicesCommand : Command
	{
		/// <summary>
		/// These strings both declare the arguments in Cmd and look up their values in
		/// PrintDevices, so the two uses must stay in step.
		/// </summary>
		private const string MatchName = "name";
		private const string MatchDeviceId = "deviceId";
		private const string All = "all";
		private const string Verbose = "verbose";
		private const string Invalidated = "invalidated";

		public DevicesCommand()
		{ }

		public override Cmd Cmd
		{
			get { return new Cmd("Devices", "Print information about devices discovered on the Dante network", PrintDevices,
				new OptionalArgument(MatchName, "Partial or whole device name to filter by (case insensitive)."),
				new SwitchValueArgument('d', MatchDeviceId, "Partial or whole device ID to filter by (case insensitive on hex characters)."),
				new SwitchArgument('a', All, "All devices (not just Dante-enabled)."),
				new SwitchArgument('v', Verbose, "Display verbose information about devices."),
				new SwitchArgument('i', Invalidated, "Invalidated devices, i.e. once valid but since reported missing by the browser.")
				); }
		}

		/// <summary>
		/// Each filter wraps the previous sequence in a lazy Where, so nothing is evaluated until
		/// ToArray. The invalidated switch picks the source, and the rest narrow it in turn.
		/// </summary>
		private void PrintDevices(UserArgumentValues currentKeywords)
		{
			IEnumerable<DanteFacade.Browsing.Device> devices;
			if (currentKeywords.ArgumentIsPresent(Invalidated))
			{
				System.Console.WriteLine("Filtering by invalidation status.");
				devices = DanteFacade.Browsing.Browser.GetAllInvalidatedDevices();
			}
			else
				devices = DanteFacade.Browsing.Browser.GetAllValidDevices();

			string nameToMatch;
			if (currentKeywords.GetValueForArgument(MatchName, out nameToMatch))
			{
				nameToMatch = nameToMatch.ToLower();
				System.Console.WriteLine("Filtering by device name \"{0}\".", nameToMatch);
				// Both sides are lowercased, so "MIX" becomes "mix" and matches a device named
				// "Mixer-01".
				devices = devices.Where((device) => device.Name.ToLower().Contains(nameToMatch));
			}

			string deviceIdToMatch;
			if (currentKeywords.GetValueForArgument(MatchDeviceId, out deviceIdToMatch))
			{
				deviceIdToMatch = deviceIdToMatch.ToLower();
				System.Console.WriteLine("Filtering by partial device ID \"{0}\".", deviceIdToMatch);
				devices = devices.Where((device) =>
					{
						// Devices whose ID comes back null are excluded whenever an ID filter is
						// given.
						var deviceId = device.SafelyGetDeviceId();
						return deviceId != null && deviceId.ToString().ToLower().Contains(deviceIdToMatch);
					});
			}

			// Without the all switch, devices that are not Dante-enabled are removed after the
			// name and ID filters.
			if (!currentKeywords.ArgumentIsPresent(All))
				devices = devices.Where((device) => device.IsDanteEnabled);			// Only Dante-enabled devices.

			var verbose = currentKeywords.ArgumentIsPresent(Verbose);
			// ToArray runs the whole filter chain once and gives the printer a fixed snapshot.
			DevicesPrinter.PrintDevices(devices.ToArray(), verbose);
		}
	}

	internal sealed class RediscoverCommand : Command
	{
		public RediscoverCommand()
		{ }

		public override Cmd Cmd
		{
			get { return new Cmd("REDISCover", "Prompts discovery of devices that may have been missed.", Rediscover); }
		}

		private void Rediscover()
		{
			var browser = DanteAPI.Browser;

			RediscoverRequest request = new RediscoverRequest();
			// The callback is set before the request is sent, so it is in place whenever the
			// browser reports the outcome.
			request.Callback = response => {
				if (response.WasSuccessful)
					System.Console.WriteLine("Rediscovery succeeded.");
				else
					System.Console.WriteLine("Rediscovery failed.");
			};

			browser.RequestRediscover(request);
		}
	}

	internal sealed class RestartCommand : Command
	{
		public RestartCommand()
		{ }

		public override Cmd Cmd
		{
			get { return new Cmd("RESTart", "Restart browsing using last used settings.", Restart); }
		}

		private void Restart()
		{
			var browser = DanteAPI.Browser;

			RestartRequest request = new RestartRequest();
			// Success or failure is reported only through this callback, not by Restart itself.
			request.Callback = response => {
				if (response.WasSuccessful)
					System.Console.WriteLine("Restart succeeded.");
				else
					System.Console.WriteLine("Restart failed.");
			};

			browser.RequestRestart(request);
		}
	}

	internal sealed class SummaryCommand : Command
	{
		readonly SummaryPrinter printer;

		internal SummaryCommand()
		{
			// One printer is created per command instance and reused on every Summary invocation.
			printer = new SummaryPrinter();
		}

		public override Cmd Cmd
		{
			get { return new Cmd("Summary", "Information about browsing activity.", PrintSummary); }
		}

		private void PrintSummary()
		{
			printer.PrintSummaryToConsole();
		}
	}
}
