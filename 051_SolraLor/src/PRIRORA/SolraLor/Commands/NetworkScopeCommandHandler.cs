using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.SolraLor.Diagnostics.Signals;

namespace PRIRORA.SolraLor.Commands
{
	/// <summary>
	/// Command to show connection data.
	/// </summary>
	internal class NetworkScopeCommandHandler
	{
		#region Object model

		// Common argument descriptions for connection/port commands
		public const string DomainAddressDescription = "(dot-separated, numerical address OR domain name)";
		/// <summary>
		/// Text used in argument help to describe how a host can be given.
		/// </summary>
		public const string HostIdDescription = "(numerical Host ID OR a name string)";

		/// <summary>
		/// Top-level command level; the dynamic and static connection commands are added under it.
		/// </summary>
		private readonly CmdLevel _command =
			new CmdLevel("CONNections",
				"Commands that interrogate connections on the network.");

		/// <summary>
		/// Constructor for the command handler implementation classes.
		/// </summary>
		/// <param name="networkManager">Network manager for the network to work with</param>
		/// <param name="portRegistry">Registry of connection ports</param>
		/// <param name="terminalsPrinter">Terminals printer object</param>
		internal NetworkScopeCommandHandler(NetManager networkManager, DynamicPortsRegistry portRegistry, TerminalsPrinter terminalsPrinter)
		{
			// The dynamic command is added before the static one, which may set the order in which
			// they are listed.
			var dynamicConnectionsCommandHandler = new DynamicConnectionsCommandHandlerImpl(networkManager, portRegistry, terminalsPrinter);
			_command.AddCmd(dynamicConnectionsCommandHandler.Command);

			var staticConnectionsCommandHandler = new StaticConnectionsCommandHandlerImpl(networkManager);
			_command.AddCmd(staticConnectionsCommandHandler.Command);
		}

		/// <summary>
		/// Command suitable for adding to the top level of a driver command line interface
		/// </summary>
		public CmdBase Command => _command;

		#endregion Object model
	}
}
