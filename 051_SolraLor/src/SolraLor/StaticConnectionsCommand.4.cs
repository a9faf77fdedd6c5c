/*
 * Provides the STATic console command, which lists static connections from the net table, narrowed
 * by optional end devices, classification, signals and redundancy, then prints a summary or, with
 * the verbose switch, detailed output. Each filter is a deferred Where stacked on the previous
 * one. Nothing is evaluated until the printer enumerates the result inside the try block, where
 * any exception becomes a console message.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace SolraLor
{
	[Export(typeof(ConnectionsCommand))]
	internal sealed class StaticConnectionsCommand : ConnectionsCommand
	{
		private const string FromArgument = "A";
		private const string ToArgument = "B";

		private const string ClassificationArgument = "classification";
		private const string SignalArgument = "signal";
		private const string RedundancyArgument = "redundancy";
		private const string VerboseArgument = "verbose";

		private readonly NetManager netManager;
		private readonly ConnectionsPrinter printer;

		public override CmdBase Cmd => new Cmd("STATic", "Show static connections between devices.", ShowStaticConnections,
			new OptionalArgument(FromArgument, "From device {0}.", HostFormatHelpString),
			new OptionalArgument(ToArgument, "To device {0}.", HostFormatHelpString),
			new SwitchValueArgument('c', ClassificationArgument, "Classification of the connection."),
			new SwitchValueArgument('s', SignalArgument, "Signals supported by the connection(s)."),
			new SwitchValueArgument('r', RedundancyArgument, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
			new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary."));

		[ImportingConstructor]
		private StaticConnectionsCommand(NetManager netManager)
		{
			this.netManager = netManager;
			// The printer is built here from the same NetManager rather than imported.
			printer = new ConnectionsPrinter(netManager);
        }

		private void ShowStaticConnections(UserArgumentValues arguments)
		{
			try
			{
				IEnumerable<Connection> connections = netManager.NavigateCondition.PrintOptionsAndDisconnectNetwork;

				HostID fromHost = HostID.Default;
				string fromName;
				// Unlike the B argument, there is no empty-name check here, so an empty A value
				// goes to resolution and, if unresolved, stops the command with an error.
				if (arguments.GetValueForArgument(FromArgument, out fromName))
				{
					fromHost = netManager.NavigateCondition.CleanMemoryAndDisconnectNetwork(fromName, Address.FullyMasked).HostID;
					if (fromHost.Equals(HostID.Default))
					{
						Console.WriteLine("Could not resolve Host '{0}'", fromName);
						return;
					}
					// fromHost is kept for the B check below, which ignores a B that resolves to
					// this same host.
					connections = connections.Where(connection => connection.NetID.TerminatesAtHost(fromHost));
				}

				string toName;
				if (arguments.GetValueForArgument(ToArgument, out toName) && toName.Length > 0)
				{
					HostID toHost = netManager.NavigateCondition.CleanMemoryAndDisconnectNetwork(toName, Address.FullyMasked).HostID;
					// An unresolved B, or one naming the same host as A, is silently ignored; for
					// example A=X with B=X lists the same connections as A=X alone.
					if (!toHost.Equals(HostID.Default) && !toHost.Equals(fromHost))
					{
						connections = connections.Where(connection => connection.NetID.TerminatesAtHost(toHost));
					}
				}

				string classification;
				if (arguments.GetValueForArgument(ClassificationArgument, out classification))
				{
					// This is an exact, case-sensitive comparison with the classification's
					// ToString text.
					connections = connections.Where(connection => connection.Classification.ToString().Equals(classification));
				}

				Signals signals;
				if (arguments.GetEnumValueForArgument(SignalArgument, out signals))
				{
					connections = connections.Where(connection => connection.CarriesSignalTypes(signals));
				}

				RedundancyRank redundancy;
				if (arguments.GetEnumValueForArgument(RedundancyArgument, out redundancy))
				{
					connections = connections.Where(connection => connection.Redundancy.Equals(redundancy));
				}

				// Verbose is a switch, so only its presence matters.
				bool verbose = arguments.ArgumentIsPresent(VerboseArgument);
				printer.Print(connections, verbose);
			}
			catch (Exception ex)
			{
				Console.WriteLine("Encountered an error printing static connections: {0}", ex.Message);
			}
		}
	}
}
