/*
 * Implements the STATic connections command. ShowCommand starts from every connection in the
 * network table, narrows that set with one Where filter for each supplied argument, and then hands
 * the result to a ConnectionsPrinter. Host arguments A and B are resolved to HostIDs through the
 * table. The other filters match the classification text, the carried signal types and the
 * redundancy rank. Where filters are deferred, so the matching happens when the sequence is
 * enumerated, not as each filter is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.SolraLor.Diagnostics.Signals;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.SolraLor.Commands
{
	/// <summary>
	/// Command to show static connection data.
	/// </summary>
	internal sealed class StaticConnectionsCommandHandlerImpl
	{
		#region Object model
		private const string FromArg = "A";
		private const string ToArg = "B";
		private const string ClassificationArg = "classification";
		private const string SignalsArg = "signal";
		private const string RedundancyArg = "redundancy";
		private const string VerboseArg = "verbose";

		private readonly NetManager _networkManager;
		private readonly ConnectionsPrinter _connectionsPrinter;

		/// <summary>
		/// Constructor for the command handler implementation classes.
		/// </summary>
		/// <param name="networkManager">Network manager for the network to work with</param>
		internal StaticConnectionsCommandHandlerImpl(NetManager networkManager)
		{
			_networkManager = networkManager;
			_connectionsPrinter = new ConnectionsPrinter(networkManager);
		}

		/// <summary>
		/// Command suitable for adding to the top level of a driver command line interface
		/// </summary>
		public CmdBase Command
		{
			get
			{
				var staticConnectionsCommand = new Cmd("STATic",
					"Show static connections between devices.", ShowCommand,
						new OptionalArgument(FromArg, "From device {0}.", "(numerical Host ID OR a name string)"),
						new OptionalArgument(ToArg, "To device {0}.", "(numerical Host ID OR a name string)"),
						new SwitchValueArgument('c', ClassificationArg, "Classification of the connection."),
						new SwitchValueArgument('s', SignalsArg, "Signals supported by the connection(s)."),
						new SwitchValueArgument('r', RedundancyArg,
							"Redundancy of the connection(s) (\"main\" or \"backup\"."),
						new SwitchArgument('v', VerboseArg, "Display verbose information instead of a summary.")
				);
				return staticConnectionsCommand;
			}
		}

		private void ShowCommand(UserArgumentValues values)
		{
			try
			{
				IEnumerable<Connection> connections = _networkManager.Table.Connections;
				
				// HostID.Default stands for no host here: it is the value kept when A is absent,
				// and the value this code treats as a failed resolution, so the B check can
				// compare against it.
				var fromFilter = HostID.Default;
				if (values.GetValueForArgument("A", out string fromParameter))
				{
					fromFilter = _networkManager.Table.Resolve(fromParameter, Address.FullyMasked).HostID;
					if(fromFilter.Equals(HostID.Default))
					{
						// An unknown A host stops the command with a message instead of printing
						// unfiltered connections.
						Console.WriteLine($"Could not resolve Host '{fromParameter}'");
						{
							return;
						}
					}
					connections = connections.Where(connection => connection.NetID.TerminatesAtHost(fromFilter));
				}

				string toFilterParameter;
				// An empty B value is ignored. So is a B that fails to resolve or that names the
				// same host as A, since the A filter already requires that host.
				if (values.GetValueForArgument("B", out toFilterParameter) && toFilterParameter.Length > 0)
				{
					var toFilter = _networkManager.Table.Resolve(toFilterParameter, Address.FullyMasked).HostID;
					if (!toFilter.Equals(HostID.Default) && !toFilter.Equals(fromFilter))
						connections = connections.Where(connection => connection.NetID.TerminatesAtHost(toFilter));
				}

				if (values.GetValueForArgument(ClassificationArg, out string classPar))
					connections = connections.Where(connection => connection.Classification.ToString().Equals(classPar));

				if (values.GetEnumValueForArgument(SignalsArg, out Signals signalsPar))
					connections = connections.Where(connection => connection.CarriesSignalTypes(signalsPar));

				// Redundancy is compared with Equals against the parsed RedundancyRank; if no
				// value is parsed, no redundancy filter is added.
				if (values.GetEnumValueForArgument(RedundancyArg, out RedundancyRank redundancyPar))
				{
					connections = connections.Where(connection => connection.Redundancy.Equals(redundancyPar));
				}

				var verboseDisplay = values.ArgumentIsPresent(VerboseArg);
				_connectionsPrinter.Print(connections, verboseDisplay);
			}
			catch (Exception exception)
			{
				// Exceptions raised while building the filters or printing end here as one console
				// line.
				Console.WriteLine(
					$"Encountered an error printing static connections: {exception.Message}");
			}
		}
		#endregion Object model
	}
}
