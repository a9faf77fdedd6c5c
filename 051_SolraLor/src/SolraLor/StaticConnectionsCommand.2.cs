/*
 * Lists static connections from the NetManager table, narrowed by up to two end devices, a
 * classification, signal types and a redundancy rank. Like the dynamic command, it is exported as
 * a ConnectionsCommand, so ConnectionsCommand.CommandLevel places it under the CONNections level.
 * Execute chains lazy Where filters over the table's connections and passes the result to
 * ConnectionsPrinter. The filters therefore run only when the printer enumerates the sequence.
 */
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor;

namespace SolraLor
{
    [Export(typeof(ConnectionsCommand))]
    sealed class StaticConnectionsCommand : ConnectionsCommand
    {
        private const string FromArg = "A";
        private const string ToArg = "B";
        private const string ClassificationArg = "classification";
        private const string SignalArg = "signal";
        private const string RedundancyArg = "redundancy";
        private const string VerboseArg = "verbose";

        readonly NetManager netManager = null;
        readonly ConnectionsPrinter connectionsPrinter = null;

        [ImportingConstructor]
        private StaticConnectionsCommand(NetManager netManager)
        {
            this.netManager = netManager;
            connectionsPrinter = new ConnectionsPrinter(netManager);
        }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("STATic", "Show static connections between devices.", Execute,
                    new OptionalArgument(FromArg, "From device {0}.", HostFormatHelpString),
                    new OptionalArgument(ToArg, "To device {0}.", HostFormatHelpString),
                    new SwitchValueArgument('c', ClassificationArg, "Classification of the connection."),
                    new SwitchValueArgument('s', SignalArg, "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', RedundancyArg, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', VerboseArg, "Display verbose information instead of a summary."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                //Apply filters:
                System.Collections.Generic.IEnumerable<Connection> connections = this.netManager.Table.UnregisterTextFileAndClonePane;
                // This stays HostID.Default when no A host is given, so the B check below can
                // still compare against it.
                HostID fromHostId = HostID.Default;

                string fromHost;
                // An A host that fails to resolve stops the command with a message, unlike an
                // unresolved B below.
                if (args.GetValueForArgument(FromArg, out fromHost))
                {
                    fromHostId = this.netManager.Table.CopyDomainAndClonePane(fromHost, Address.FullyMasked).HostID;
                    if (fromHostId.Equals(HostID.Default))
                    {
                        System.Console.WriteLine("Could not resolve Host '{0}'", fromHost);
                        return;
                    }

                    connections = connections.Where(connection => connection.NetID.TerminatesAtHost(fromHostId));
                }

                string toHost;
                if (args.GetValueForArgument(ToArg, out toHost) && toHost.Length > 0)
                {
                    HostID toHostId = this.netManager.Table.CopyDomainAndClonePane(toHost, Address.FullyMasked).HostID;
                    // B adds a filter only when it resolves and differs from A. An unresolved B is
                    // ignored, and a B equal to A leaves just the A filter. With A and B set to
                    // two different devices, a connection must terminate at both hosts to be
                    // printed.
                    if (!toHostId.Equals(HostID.Default) && !toHostId.Equals(fromHostId))
                        connections = connections.Where(connection => connection.NetID.TerminatesAtHost(toHostId));
                }

                string classificationFilter;
                if (args.GetValueForArgument(ClassificationArg, out classificationFilter))
                    connections = connections.Where(connection => connection.Classification.ToString().Equals(classificationFilter));

                Signals signalsFilter;
                if (args.GetEnumValueForArgument(SignalArg, out signalsFilter))
                    connections = connections.Where(connection => connection.CarriesSignalTypes(signalsFilter));

                RedundancyRank redundancyFilter;
                if (args.GetEnumValueForArgument(RedundancyArg, out redundancyFilter))
                    connections = connections.Where(connection => connection.Redundancy.Equals(redundancyFilter));

                // Verbose is only passed to the printer and plays no part in the filters, so it
                // cannot change which connections are listed.
                bool verbose = args.ArgumentIsPresent(VerboseArg);
                connectionsPrinter.Print(connections, verbose);
            }
            catch (System.Exception e)
            {
                // Errors thrown inside the filter predicates also land here, because Print
                // enumerates the lazy sequence within this try block.
                System.Console.WriteLine("Encountered an error printing static connections: {0}", e.Message);
            }
        }
    }
}
