/*
 * Provides the DYN console command, which lists registered dynamic ports, optionally narrowed to
 * one device named by the Id argument, and prints them through the imported terminals printer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
	[Export(typeof(ConnectionsCommand))]
	internal sealed class DynamicPortsCommand : ConnectionsCommand
	{
		private const string IdArgument = "Id";

		private readonly NetManager netManager;
		private readonly DynamicPortsRegistry portsRegistry;
		private readonly TerminalsPrinter printer;

		public override CmdBase Cmd => new Cmd("DYN", "Show dynamic connection ports registered against devices.", ShowDynamicPorts,
			new OptionalArgument(IdArgument, "ID of the device to filter by {0}", HostFormatHelpString));

		[ImportingConstructor]
		private DynamicPortsCommand(NetManager netManager, DynamicPortsRegistry portsRegistry, TerminalsPrinter printer)
		{
			this.netManager = netManager;
			this.portsRegistry = portsRegistry;
			this.printer = printer;
		}

		private void ShowDynamicPorts(UserArgumentValues arguments)
		{
			try
			{
				IEnumerable<Terminal> ports = portsRegistry.AllRegisteredDynamicPorts.AsEnumerable();

				string hostName;
				// An empty Id is treated like an absent one, so every registered port is printed.
				if (arguments.GetValueForArgument(IdArgument, out hostName) && hostName.Length > 0)
				{
					HostID host = netManager.NavigateCondition.CleanMemoryAndDisconnectNetwork(hostName, Address.FullyMasked).HostID;
					// The default HostID marks a name that could not be resolved; the command
					// reports it and prints nothing.
					if (host.Equals(HostID.Default))
					{
						Console.WriteLine("Failed to resolve host {0}.", hostName);
						return;
					}
					// The filter is deferred, so it runs while the printer enumerates, still
					// inside the try block.
					ports = ports.Where(port => port.HostID.Equals(host));
				}

				printer.Print(ports);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Encountered an error printing connections: {0}", ex.Message);
			}
		}
	}
}
