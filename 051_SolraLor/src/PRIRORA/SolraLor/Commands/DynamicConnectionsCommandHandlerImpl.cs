using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace PRIRORA.SolraLor.Commands
{
	/// <summary>
	/// Command to show dynamic connection data.
	/// </summary>
	internal sealed class DynamicConnectionsCommandHandlerImpl
	{
		#region Object model

		// Argument definitions for DynamicPorts command
		private const string HostIdArg = "Id";

		private readonly NetManager _networkManager;
		private readonly DynamicPortsRegistry _portRegistry;
		private readonly TerminalsPrinter _terminalsPrinter;

		/// <summary>
		/// Constructor for the command handler implementation classes.
		/// </summary>
		/// <param name="networkManager">Network manager for the network to work with</param>
		/// <param name="portRegistry">Registry of connection ports</param>
		/// <param name="terminalsPrinter">Terminals printer object</param>
		internal DynamicConnectionsCommandHandlerImpl(NetManager networkManager, DynamicPortsRegistry portRegistry, TerminalsPrinter terminalsPrinter)
		{
			_networkManager = networkManager;
			_portRegistry = portRegistry;
			_terminalsPrinter = terminalsPrinter;
		}

		/// <summary>
		/// Command suitable for adding to the top level of a driver command line interface
		/// </summary>
		public CmdBase Command
		{
			get
			{
				var dynamicConnectionsCommand = new Cmd("DYN",
					"Show dynamic connection ports registered against devices.", ShowCommand,
						new OptionalArgument(HostIdArg, "ID of the device to filter by {0}", "(numerical Host ID OR a name string)"));
				return dynamicConnectionsCommand;
			}
		}

		/// <summary>
		/// Lists dynamic ports; the list can be narrowed to the ports of one resolved host.
		/// </summary>
		private void ShowCommand(UserArgumentValues values)
		{
			try
			{
				var ports = _portRegistry.AllRegisteredDynamicPorts.AsEnumerable();
				// An empty Id argument is treated as if it were absent, and every registered port
				// is listed.
				if (values.GetValueForArgument(HostIdArg, out string addressParameter) && addressParameter.Length > 0)
				{
					var hostId = _networkManager.Table.Resolve(addressParameter, Address.FullyMasked).HostID;
					// HostID.Default signals that the name or number could not be resolved; the
					// command stops and prints nothing further.
					if (hostId.Equals(HostID.Default))
					{
						Console.WriteLine($"Failed to resolve host {addressParameter}.");
						{
							return;
						}
					}
					ports = ports.Where(port => port.HostID.Equals(hostId));
				}
				// The port filter is lazy and is only evaluated here, inside the try block, so any
				// error it raises is reported by the catch.
				_terminalsPrinter.Print(ports);
			}
			catch (Exception exception)
			{
				Console.WriteLine(
					$"Encountered an error printing connections: {exception.Message}");
			}
		}
		#endregion Object model
	}
}
