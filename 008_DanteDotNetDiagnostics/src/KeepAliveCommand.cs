/*
 * Provides the "KeepAlive" command, shared and exported as an ICommand, which lists, adds or
 * removes devices on the keep-alive server of the ConMon client. The constructor takes the server
 * from the provider's current client. If there is no client yet, it subscribes to ClientAvailable
 * instead, so keepaliveServer stays null until that event fires. HandleCommand checks for the
 * server and then routes. With no device name it lists every device. With a name it adds on -a,
 * removes on -r, and otherwise uses the name as a list filter.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics;
using DanteFacade.ConMon;
using DanteFacade;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

namespace DanteDotNet.Diagnostics
{
	/// <summary>
	/// Contains keep-alive diagnostic commands
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(ICommand))]
	internal sealed class KeepAliveCommand : ICommand
	{
		#region Constants		
		private const string commandDescription = "Interact with the keep-alive server of the primary ConMon client.";

		private const string deviceNameArg = "deviceName";
		private const string addDeviceArg = "addDevice";
		private const string removeDeviceArg = "removeDevice";
		#endregion

		#region Fields
		private KeepaliveServer keepaliveServer;
		#endregion

		#region Constructor
		private KeepAliveCommand()
		{
			Client client = ConMonClientProvider.Instance.Client;

			if (client == null)
			{
				// Initialization is deferred here, and until the event arrives each command
				// invocation prints that the server is unavailable.
				ConMonClientProvider.Instance.ClientAvailable += OnClientAvailable;
				return;
			}

			Initialize(client);
		}

		private void Initialize(Client client) 
		{
			keepaliveServer = client.KeepaliveServer;
		}
		#endregion

		#region Event Handlers
		private void OnClientAvailable(object sender, EventArgs e) 
		{
			// The sender is cast to IProvidesConMonClient, so a sender of any other type would
			// throw InvalidCastException here.
			Initialize(((IProvidesConMonClient)sender).Client);
		}
		#endregion

		#region ICommand Interface
		void ICommand.AddToLevel(CmdLevel level)
		{
			level.AddCmd(new Cmd("KeepAlive",
				commandDescription,
				HandleCommand,
				new Argument[] {
					new OptionalArgument(deviceNameArg, "Name of a device to filter by or configure."),
					new SwitchArgument('a', addDeviceArg, "Add a specific device to keep-alive."),
					new SwitchArgument('r', removeDeviceArg, "Remove a specific device from keep-alive.")
				}));
		}
		#endregion

		#region Commands
		private void HandleCommand(UserArgumentValues args)
		{
			// This check guards every subcommand, because keepaliveServer is assigned only once a
			// client exists.
			if (keepaliveServer == null) 
			{
				Console.WriteLine("KeepaliveServer is not available in current environment.");
				return;
			}

			string deviceName;

			if (!args.GetValueForArgument(deviceNameArg, out deviceName))
			{
				ListKeepaliveDevices(null);
				return;
			}

			// Add is tested before remove, so passing both -a and -r together only adds the
			// device.
			if (args.ArgumentIsPresent(addDeviceArg))
			{
				AddToKeepalive(deviceName);
				return;
			}

			if (args.ArgumentIsPresent(removeDeviceArg))
			{
				RemoveFromKeepalive(deviceName);
				return;
			}

			ListKeepaliveDevices(deviceName);
		}

		private void AddToKeepalive(string deviceName)
		{
			// Checking membership first gives a separate message for a device already monitored,
			// and the StartMonitoringDevice result then chooses between the success and failure
			// wording.
			if (keepaliveServer.IsMonitoringDevice(deviceName))
			{
				Console.WriteLine("Keep-alive is already being performed for \"{0}\".", deviceName);
				return;
			}

			Console.WriteLine("{0} \"{1}\" to keep-alive.", keepaliveServer.StartMonitoringDevice(deviceName) ? "Successfully added" : "Failed to add", deviceName);
		}

		private void RemoveFromKeepalive(string deviceName)
		{
			// This mirrors AddToKeepalive: an unmonitored name is reported before
			// StopMonitoringDevice is ever called.
			if (!keepaliveServer.IsMonitoringDevice(deviceName))
			{
				Console.WriteLine("Keep-alive is not being performed for \"{0}\".", deviceName);
				return;
			}

			Console.WriteLine("{0} \"{1}\" from keep-alive.", keepaliveServer.StopMonitoringDevice(deviceName) ? "Successfully removed" : "Failed to remove", deviceName);
		}

		private void ListKeepaliveDevices(string filter)
		{
			string[] deviceNames = keepaliveServer.DeviceNames;

			// There are two empty checks so the output can tell "nothing monitored at all" apart
			// from "a filter that matched nothing".
			if (deviceNames.Length == 0)
			{
				Console.WriteLine("Not performing keep-alive for any devices.");
				return;
			}

			if (!string.IsNullOrEmpty(filter))
			{
				// Both sides are lowered, so this is a case-insensitive substring match; for
				// example, the filter "amp" keeps "Stage-AMP1".
				deviceNames = deviceNames.Where(name => name.ToLower().Contains(filter.ToLower())).ToArray();
			}

			if (deviceNames.Length == 0)
			{
				Console.WriteLine("Not performing keep-alive for any devices as specified.");
				return;
			}

			// The status column calls GetDeviceNetworkStatus for each listed name while the table
			// is built.
			Console.WriteLine(new Tabulator<string>(new ColumnDefinition<string>("name", name => name),
				new ColumnDefinition<string>("status", name => keepaliveServer.GetDeviceNetworkStatus(name))).Tabulate(deviceNames, false));
		}
		#endregion
	}
}
