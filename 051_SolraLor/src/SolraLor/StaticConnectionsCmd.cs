/*
 * Builds the STATic console command, which lists static connections from the network table. It
 * chains optional filters lazily: the from device A, the to device B, a classification string,
 * signal types and a redundancy rank. The verbose switch chooses the printer's output form. The
 * whole chain is evaluated only inside ConnectionsPrinter.Print, so filter errors and print errors
 * end in the same catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using RedundancyRank = PRIRORA.NetworkTypes.IODevice.RedundancyRank;
using ConnectionsPrinter = PRIRORA.SolraLor.Diagnostics.Connections.ConnectionsPrinter;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class StaticConnectionsCmd
    {
        private const string fromArgument = "A";
        private const string toArgument = "B";
        private const string classificationArgument = "classification";
        private const string signalArgument = "signal";
        private const string redundancyArgument = "redundancy";
        private const string verboseArgument = "verbose";

        private readonly NetManager netManager;
        private readonly ConnectionsPrinter connectionsPrinter;

        internal StaticConnectionsCmd(NetManager networkManager)
        {
            netManager = networkManager;
            connectionsPrinter = new ConnectionsPrinter(networkManager);
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("STATic", "Show static connections between devices.",
						PrintStaticConnections,
						new OptionalArgument(fromArgument, "From device {0}.", "(numerical Host ID OR a name string)"),
						new OptionalArgument(toArgument, "To device {0}.", "(numerical Host ID OR a name string)"),
                        new SwitchValueArgument('c', classificationArgument, "Classification of the connection."),
                        new SwitchValueArgument('s', signalArgument, "Signals supported by the connection(s)."),
                        new SwitchValueArgument('r', redundancyArgument, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                        new SwitchArgument('v', verboseArgument, "Display verbose information instead of a summary."));
            }
        }

        private void PrintStaticConnections(UserArgumentValues args)
        {
            try
            {
                // Each filter below wraps this sequence in another Where, so the filters combine
                // as a logical AND.
                IEnumerable<Connection> connections = netManager.Table.Connections;

                HostID fromHost = HostID.Default;
                if (args.GetValueForArgument(fromArgument, out string hostStr))
                {
                    fromHost = (netManager.Table.Resolve(hostStr, Address.FullyMasked)).HostID;
                    // An unresolved A stops the command with a message, while an empty or missing
                    // A leaves fromHost at HostID.Default.
                    if (fromHost.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + hostStr + "'");
                        return;
                    }

                    connections = connections.Where(c => c.NetID.TerminatesAtHost(fromHost));
                }

                // Unlike A, an empty B string is skipped here before any resolve is attempted.
                if (args.GetValueForArgument(toArgument, out hostStr) && hostStr.Length > 0)
                {
                    var toHost = (netManager.Table.Resolve(hostStr, Address.FullyMasked)).HostID;
                    // A B that does not resolve, or that equals A, adds no filter and prints
                    // nothing, so the output is the same as with A alone.
                    if (!toHost.Equals(HostID.Default) && !toHost.Equals(fromHost))
                    {
                        connections = connections.Where(c => c.NetID.TerminatesAtHost(toHost));
                    }
                }

                if (args.GetValueForArgument(classificationArgument, out string classificationStr))
                {
                    // The classification is matched by the enum's ToString text with ordinal,
                    // case-sensitive equality, so "Data" and "data" give different results.
                    connections = connections.Where(c => c.Classification.ToString().Equals(classificationStr));
                }

                // The connection keeps the signal filter only when CarriesSignalTypes accepts the
                // parsed Signals value.
                if (args.GetEnumValueForArgument<Signals>(signalArgument, out var signals))
                {
                    connections = connections.Where(c => c.CarriesSignalTypes(signals));
                }

                if (args.GetEnumValueForArgument<RedundancyRank>(redundancyArgument, out var redundancy))
                {
                    // The redundancy rank is compared with Equals against the parsed value; the
                    // description offers "main" and "backup".
                    connections = connections.Where(c => c.Redundancy.Equals(redundancy));
                }

                bool verbose = args.ArgumentIsPresent(verboseArgument);

                // Enumeration of the lazy chain starts here, so no connection is read until the
                // printer asks for it.
                connectionsPrinter.Print(connections, verbose);
            }
            catch (Exception e)
            {
                // The catch covers resolve failures, filter exceptions and printer failures alike,
                // and reports only the exception message.
                Console.WriteLine("Encountered an error printing static connections: " + e.Message);
            }
        }
    }
}
