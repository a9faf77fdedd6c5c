/*
 * Provides the STATic console command, which lists the static connections in the NetManager table.
 * Its handler starts from all connections and chains one lazy Where for each supplied argument, so
 * the filters combine with AND. The arguments cover an A host, a B host, an exact classification
 * title, a set of required signals and a redundancy rank. The result goes to a ConnectionsPrinter
 * in summary or verbose form. Any exception, including one raised while filtering during printing,
 * is caught and printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    internal sealed class FindStaticConnectionsCommands
    {
        private readonly NetManager netManager;
        private readonly ConnectionsPrinter connectionsPrinter;

        internal FindStaticConnectionsCommands(NetManager netManager)
        {
            this.netManager = netManager;
            connectionsPrinter = new ConnectionsPrinter(netManager);
        }

        private const string A = "A";
        private const string B = "B";
        private const string classification = "classification";
        private const string signal = "signal";
        private const string redundancy = "redundancy";
        private const string verbose = "verbose";

        public CmdBase ShowStaticConnectionsCommand
        {
            get { return new Cmd("STATic", "Show static connections between devices.", ShowStaticConnections,
                new OptionalArgument(A, "From device {0}.", "(numerical Host ID OR a name string)"),
                new OptionalArgument(B, "To device {0}.", "(numerical Host ID OR a name string)"),
                new SwitchValueArgument('c', classification, "Classification of the connection.", Array.Empty<object>()),
                new SwitchValueArgument('s', signal, "Signals supported by the connection(s).", Array.Empty<object>()),
                new SwitchValueArgument('r', redundancy, "Redundancy of the connection(s) (\"main\" or \"backup\".", Array.Empty<object>()),
                new SwitchArgument('v', verbose, "Display verbose information instead of a summary.", Array.Empty<object>()));
            }
        }

        private void ShowStaticConnections(UserArgumentValues arguments)
        {
            try
            {
                IEnumerable<Connection> connections = netManager.Table.Connections;

                // Stays HostID.Default when A is absent, and B then filters by itself, since the B
                // check only skips an unresolved host or one equal to this value.
                HostID hostId = HostID.Default;

                string address;

                // Unlike B, A is used even when empty, and an A that fails to resolve ends the
                // command with a message and no table.
                if (arguments.GetValueForArgument(A, out address))
                {
                    var addressMask = netManager.Table.Resolve(address, Address.FullyMasked);

                    hostId = addressMask.HostID;

                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + address + "'");
                        return;
                    }

                    // Keeps connections with either terminal at the A host, by calling
                    // TerminatesAtHost on the ConnectionID built from the connection's terminals
                    // and signal flow.
                    connections = connections.Where(connection => connection.NetID.TerminatesAtHost(hostId));
                }

                if (arguments.GetValueForArgument(B, out address) && address.Length > 0)
                {
                    var addressMask = netManager.Table.Resolve(address, Address.FullyMasked);

                    HostID otherHostId = addressMask.HostID;

                    // A B host that fails to resolve, or that equals the A host, adds no filter
                    // and prints no message, so the output is what A alone selects.
                    if ((!otherHostId.Equals(HostID.Default)) && (!otherHostId.Equals(hostId)))
                    {
                        connections = connections.Where(connection => connection.NetID.TerminatesAtHost(otherHostId));
                    }
                }

                string classificationString;
                if (arguments.GetValueForArgument(classification, out classificationString))
                {
                    // Compares the Title string exactly, so case must match.
                    connections = connections.Where(connection => connection.Classification.ToString().Equals(classificationString));
                }

                Signals signals;
                if (arguments.GetEnumValueForArgument(signal, out signals))
                {
                    // A connection passes only if it carries every requested signal bit. For
                    // example, requesting 0b011 against a connection carrying 0b001 gives 0b001,
                    // which differs from 0b011, so the connection is dropped.
                    connections = connections.Where(connection => connection.CarriesSignalTypes(signals));
                }

                RedundancyRank redundancyRank;
                if (arguments.GetEnumValueForArgument(redundancy, out redundancyRank))
                {
                    connections = connections.Where(connection => connection.Redundancy.Equals(redundancyRank));
                }


                // Verbose is a switch, so only its presence counts.
                bool bVerbose = arguments.ArgumentIsPresent(verbose);

                connectionsPrinter.Print(connections, bVerbose);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error printing static connections: " + e.Message);
            }
        }
    }
}
