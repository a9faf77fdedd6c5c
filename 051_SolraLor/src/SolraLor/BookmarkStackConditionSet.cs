/*
 * Provides the STATic console command, which lists fixed connections from the network table of a
 * NetManager. The list can be narrowed by endpoint devices, classification, signal type and
 * redundancy. ResolveSymbol builds the command description and binds it to ShowStaticConnections.
 * That method reads each parsed argument in turn and adds a Where filter to the connection
 * sequence for each one given. It then passes the result to the ConnectionsPrinter made in the
 * constructor, and reports any exception on the console instead of letting it escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.IODevice;
using Connections = PRIRORA.SolraLor.Connections;
using Diagnostics = PRIRORA.SolraLor.Diagnostics;

namespace SolraLor
{
    //
    // Algorithms describe and process static (not circuit) connections on the network.
    //
    internal sealed class BookmarkStackConditionSet
    {
        //
        // Argument remarks and names:
        //
        private const string FromArgument = "A";
        private const string ToArgument = "B";
        private const string ClassificationArgument = "classification";
        private const string SignalArgument = "signal";
        private const string RedundancyArgument = "redundancy";
        private const string VerboseArgument = "verbose";


        private readonly NetManager net;
        private readonly Diagnostics.Connections.ConnectionsPrinter connectionsPrinter;


        internal BookmarkStackConditionSet(NetManager net)
        {
            this.net = net;
            connectionsPrinter = new Diagnostics.Connections.ConnectionsPrinter(net);
        }

        /// <summary>
        /// A new Cmd is built on every read. The argument names declared here are the same strings
        /// ShowStaticConnections looks up ("A", "B" and the constants), so renaming one side means
        /// renaming the other.
        /// </summary>
        public CmdBase ResolveSymbol
        {
            get
            {
                return new Cmd(
                    "STATic",
                    "Show static connections between devices.",
                    ShowStaticConnections,
                    new OptionalArgument("A", "From device {0}.", "(numerical Host ID OR a name string)"),
                    new OptionalArgument("B", "To device {0}.", "(numerical Host ID OR a name string)"),
                    new SwitchValueArgument('c', ClassificationArgument, "Classification of the connection."),
                    new SwitchValueArgument('s', SignalArgument, "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', RedundancyArgument, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary.")
                    );
            }
        }

        private void ShowStaticConnections(UserArgumentValues args)
        {
            try
            {
                // Each filter below is a lazy LINQ stage, so nothing is evaluated until the
                // printer enumerates the sequence. Errors raised during that enumeration are still
                // caught by this try.
                IEnumerable<Connections.Connection> connections = net.Table.Connections;

                var hostId = HostID.Default;
                string hostLabel;
                if (args.GetValueForArgument("A", out hostLabel))
                {
                    hostId = net.Table.Resolve(hostLabel, Address.FullyMasked).HostID;
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + hostLabel + "'");
                        return;
                    }

                    connections = connections.Where(n => n.NetID.TerminatesAtHost(hostId));
                }

                string hostAddress;
                if (args.GetValueForArgument("B", out hostAddress) && hostAddress.Length > 0)
                {
                    var secondHostId = net.Table.Resolve(hostAddress, Address.FullyMasked).HostID;
                    // If B fails to resolve, or resolves to the same host as A, no filter is added
                    // and no message is printed. Otherwise only connections that end at both hosts
                    // remain.
                    if (!secondHostId.Equals(HostID.Default) && !secondHostId.Equals(hostId))
                    {
                        connections = connections.Where(n => n.NetID.TerminatesAtHost(secondHostId));
                    }
                }

                string classification;
                if (args.GetValueForArgument(ClassificationArgument, out classification))
                {
                    // The match is on the exact ToString text of the classification, so the case
                    // and spelling must agree with it.
                    connections = connections.Where(c => c.Classification.ToString().Equals(classification));
                }

                Signals signalType;
                if (args.GetEnumValueForArgument(SignalArgument, out signalType))
                {
                    connections = connections.Where(c => c.CarriesSignalTypes(signalType));
                }

                RedundancyRank rank;
                if (args.GetEnumValueForArgument(RedundancyArgument, out rank))
                {
                    connections = connections.Where(c => c.Redundancy.Equals(rank));
                }

                // The verbose switch only sets the printer's level of detail. It does not change
                // which connections are selected.
                var fullDetail = args.ArgumentIsPresent(VerboseArgument);

                connectionsPrinter.Print(connections, fullDetail);
            }
            catch (Exception exc)
            {
                Console.WriteLine("Encountered an error printing static connections: " + exc.Message);
            }
        }
    }
}
