/*
 * Prints static connections from the net manager's table, narrowed by any combination of end
 * hosts, classification, signal types and redundancy. Each argument that is given adds one Where
 * filter to a lazy query over the table's connections. The filters therefore combine as a logical
 * AND and run only when the connections printer enumerates the result. The from-host must resolve
 * or the command stops, while a to-host that can't be resolved just adds no filter.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    internal sealed class StaticConnectionsCommand
    {
        private const string FromArgument = "A";
        private const string ToArgument = "B";
        private const string ClassificationArgument = "classification";
        private const string SignalArgument = "signal";
        private const string RedundancyArgument = "redundancy";
        private const string VerboseArgument = "verbose";

        private readonly NetManager netManager;
        private readonly ConnectionsPrinter connectionsPrinter;

        internal StaticConnectionsCommand(NetManager netManager)
        {
            this.netManager = netManager;
            connectionsPrinter = new ConnectionsPrinter(netManager);
        }

        public CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "STATic",
                    "Show static connections between devices.",
                    Execute,
                    new OptionalArgument(FromArgument, "From device {0}.", "(numerical Host ID OR a name string)"),
                    new OptionalArgument(ToArgument, "To device {0}.", "(numerical Host ID OR a name string)"),
                    new SwitchValueArgument('c', ClassificationArgument, "Classification of the connection."),
                    new SwitchValueArgument('s', SignalArgument, "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', RedundancyArgument, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                var connections = netManager.Table.Connections;

                // Starting at HostID.Default lets the to-host check below tell whether a from-host
                // filter was applied.
                var fromHostId = HostID.Default;
                string fromHost;
                if (args.GetValueForArgument(FromArgument, out fromHost))
                {
                    fromHostId = netManager.Table.Resolve(fromHost, Address.FullyMasked).HostID;
                    // An unresolved from-host ends the command before anything is printed.
                    if (fromHostId.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + fromHost + "'");
                        return;
                    }

                    // Keeps only connections for which TerminatesAtHost returns true for the
                    // from-host.
                    connections = connections.Where(t => t.NetID.TerminatesAtHost(fromHostId));
                }

                string toHost;
                // An empty to-host string is skipped here. The from-host check has no such test.
                if (args.GetValueForArgument(ToArgument, out toHost) && toHost.Length > 0)
                {
                    var toHostId = netManager.Table.Resolve(toHost, Address.FullyMasked).HostID;
                    // The to-host filter is added only when B resolves and differs from the
                    // from-host. For example, A=5 and B=5 filters by host 5 once, and an
                    // unresolvable B leaves the list filtered by A only.
                    if ((toHostId.Equals(HostID.Default) == false) && (toHostId.Equals(fromHostId) == false))
                    {
                        connections = connections.Where(t => t.NetID.TerminatesAtHost(toHostId));
                    }
                }

                String stringValue;
                if (args.GetValueForArgument(ClassificationArgument, out stringValue))
                {
                    // Classification is matched on its ToString text with ordinal, case-sensitive
                    // equality, so the switch value must spell the name exactly.
                    connections = connections.Where(c => c.Classification.ToString().Equals(stringValue));
                }

                Signals signalsValue;
                // When GetEnumValueForArgument returns false for Signals, no signal filter is
                // added.
                if (args.GetEnumValueForArgument(SignalArgument, out signalsValue))
                {
                    connections = connections.Where(c => c.CarriesSignalTypes(signalsValue));
                }

                RedundancyRank backupValue;
                // The redundancy text is parsed into RedundancyRank and matched with Equals. When
                // parsing returns false, no redundancy filter is added.
                if (args.GetEnumValueForArgument(RedundancyArgument, out backupValue))
                {
                    connections = connections.Where(c => c.Redundancy.Equals(backupValue));
                }

                var verbose = args.ArgumentIsPresent(VerboseArgument);
                // The query is enumerated here, so an exception from any filter surfaces inside
                // Print and is caught below.
                connectionsPrinter.Print(connections, verbose);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error printing static connections: " + ex.Message);
            }
        }
    }
}
