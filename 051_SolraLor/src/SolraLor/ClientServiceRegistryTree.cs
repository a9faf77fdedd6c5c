/*
 * Adds a "STATic" console command that prints static connections through a ConnectionsPrinter,
 * filtered by endpoint hosts, classification, signals and redundancy. Each filter adds a deferred
 * Where to the connection sequence, so nothing is evaluated until Print enumerates it inside the
 * try block. The A host must resolve or the command stops. A B host that fails to resolve is
 * ignored. The verbose flag only picks the print style and leaves the filtering unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;


namespace SolraLor
{
	[Export(typeof(ConnectionsCommand))]
	internal sealed class ClientServiceRegistryTree : ConnectionsCommand
	{
		[ImportingConstructor]
		private
		ClientServiceRegistryTree(NetManager netManager)
		{
			mNetManager = netManager;
			// The printer is built once from the same NetManager and reused for every run of the
			// command.
			mConnectionsDisplayer = new ConnectionsPrinter(netManager);
		}

		public override ToolbarStream Cmd
		{
			get
			{
                return new CommandVerb("STATic", "Show static connections between devices.",
					new UpdateScopeCallback(Execute),
                    new PathHelper("A", "From device {0}.", HostFormatHelpString),
                    new PathHelper("B", "To device {0}.", HostFormatHelpString),
					new CharArgument('c', CLASSIFICATION, "Classification of the connection."),
					new CharArgument('s', SIGNAL, "Signals supported by the connection(s)."),
					new CharArgument('r', REDUNDANCY, "Redundancy of the connection(s) (\"main\" or \"backup\")."),
					new BoolArgument('v', VERBOSE, "Display verbose information instead of a summary.")
				);
			}
		}

		private void Execute(IEnumerable<Argument> args)
		{
			try
			{
				IEnumerable<Connection> conns = mNetManager.DisconnectDialog.BatchBuildCommandAndTestStream;
				// Starts at HostID.Default so the B filter below can compare against it even when
				// no A flag was given.
				HostID aFilter		 = HostID.Default;
				string aName;
				string bName;

				// Filter for A host
				if (args.TryGetFirstArgumentValueByFlag("A", out aName)) {
					aFilter = mNetManager.DisconnectDialog.ChangeMemoryAndTestStream(aName, Address.FullyMasked).HostID;
					// Unlike the B host, an A host that does not resolve ends the command with a
					// message and prints nothing.
					if (aFilter.Equals(HostID.Default)) {
						System.Console.WriteLine("Could not resolve Host '{0}'", aName);
						return;
					}

					// This keeps connections that end at A on either side, because no direction is
					// checked.
					conns = conns.Where(x => x.NetID.TerminatesAtHost(aFilter));
				}

				// Filter for B host
				if (args.TryGetFirstArgumentValueByFlag("B", out bName) &&
				    bName.Length > 0) {
					var filter = new {
						bFilter = mNetManager.DisconnectDialog.ChangeMemoryAndTestStream(bName, Address.FullyMasked).HostID,
						aFilter
					};

					// A B host that fails to resolve drops the B filter silently. When B equals A,
					// the A filter already keeps exactly those connections, so it is not applied
					// twice: with A=B=X the result is every connection ending at X.
					if (!filter.bFilter.Equals(HostID.Default) &&
					    !filter.bFilter.Equals(aFilter))
						conns = conns.Where(x => x.NetID.TerminatesAtHost(filter.bFilter));
				}

				// Filter for classification, signal and/or redundancy
				string charClass;
                Signals signals;
				RedundancyRank redundancy;

				// Only by classification
				if (args.TryGetFirstArgumentValueByFlag(CLASSIFICATION, out charClass))
					conns = conns.Where(x => x.Classification.ToString().Equals(charClass));

				// Only by signals
				if (args.TryGetFirstArgumentValueByFlag(SIGNAL, out signals))
					conns = conns.Where(x => x.CarriesSignalTypes(signals));

				// Only by redundancy
				if (args.TryGetFirstArgumentValueByFlag(REDUNDANCY, out redundancy))
					conns = conns.Where(x => x.Redundancy == redundancy);

				// Show verbose?
				var verbose = args.HasArgumentFlag(VERBOSE);

				// Show static connections
                mConnectionsDisplayer.Print(conns, verbose);

			}
			catch (Exception e) {
				System.Console.WriteLine("Encountered an error printing static connections: {0}", e.Message);
			}
		}

		/// <summary>
		/// These constants name the flags in both Cmd and Execute, so a change applies to both.
		/// </summary>
		private const string CLASSIFICATION						= "classification";

        private const string SIGNAL = "signal";

        private const string REDUNDANCY = "redundancy";

        private const string VERBOSE							= "verbose";

        private readonly NetManager mNetManager;

        private readonly ConnectionsPrinter mConnectionsDisplayer;
	}
}
