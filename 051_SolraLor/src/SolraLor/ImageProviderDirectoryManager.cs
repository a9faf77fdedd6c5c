/*
 * Exposes a console command, "STATic", that prints static connections from the net table.
 * Positional device arguments A and B and switches for classification, signals, redundancy and
 * verbose output narrow or shape the listing. Each argument that is present adds another deferred
 * Where filter to the same sequence, so a connection is listed only if it passes every filter. The
 * whole chain runs when ConnectionsPrinter enumerates it. Any exception, including one thrown
 * while filtering, is caught and reported on the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;

namespace SolraLor
{
    // ReSharper disable PossibleMultipleEnumeration
    internal sealed class ImageProviderDirectoryManager
    {
        private const string FromDeviceArgument = "A";
        private const string ToDeviceArgument = "B";
        private const string ClassificationArgument = "classification";
        private const string SignalArgument = "signal";
        private const string RedundancyArgument = "redundancy";
        private const string VerboseArgument = "verbose";

        private readonly NetManager netManager;
        private readonly ConnectionsPrinter connectionsPrinter;

        internal ImageProviderDirectoryManager(NetManager netManager)
        {
            this.netManager = netManager;
            connectionsPrinter = new ConnectionsPrinter(netManager);
        }

        // ReSharper disable once UnusedMember.Local
        public CmdBase ShowSymbol
        {
            get
            {
                return new Cmd("STATic",
                    "Show static connections between devices.",
                    new CmdArgsDelegate(PrintStaticConnections),
                    new OptionalArgument(FromDeviceArgument, "From device {0}.", "(numerical Host ID OR a name string)"),
                    new OptionalArgument(ToDeviceArgument, "To device {0}.", "(numerical Host ID OR a name string)"),
                    new SwitchValueArgument('c', ClassificationArgument, "Classification of the connection."),
                    new SwitchValueArgument('s', SignalArgument, "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', RedundancyArgument, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary."));
            }
        }

        private void PrintStaticConnections(UserArgumentValues arguments)
        {
            try
            {
                // Starts from every connection in the table; nothing is enumerated yet.
                IEnumerable<Connection> connections = netManager.Table.Connections;
                HostID fromHost = HostID.Default;

                string fromName;
                // Unlike B, an empty A is not skipped, so it goes to Resolve. A matches a
                // connection that ends at that host on either side.
                if (arguments.GetValueForArgument(FromDeviceArgument, out fromName))
                {
                    fromHost = netManager.Table.Resolve(fromName, Address.FullyMasked).HostID;
                    if (fromHost.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + fromName + "'");
                        return;
                    }
                    connections = connections.Where(x => x.NetID.TerminatesAtHost(fromHost));
                }

                string toName;
                if (arguments.GetValueForArgument(ToDeviceArgument, out toName) && toName.Length > 0)
                {
                    HostID otherHost = netManager.Table.Resolve(toName, Address.FullyMasked).HostID;
                    // An unresolved B, or a B that names the same host as A, is ignored without
                    // any message. The listing then falls back to connections at A only.
                    if (!otherHost.Equals(HostID.Default) && !otherHost.Equals(fromHost))
                    {
                        connections = connections.Where(x => x.NetID.TerminatesAtHost(otherHost));
                    }
                }

                string classification;
                if (arguments.GetValueForArgument(ClassificationArgument, out classification))
                {
                    // The classification is compared as an exact, case-sensitive string against
                    // the enum's name.
                    connections = connections.Where(x => x.Classification.ToString().Equals(classification));
                }

                Signals signals;
                // The switch value is filtered on only if it parses as a Signals value; an
                // unparsable value adds no filter.
                if (arguments.GetEnumValueForArgument(SignalArgument, out signals))
                {
                    connections = connections.Where(x => x.CarriesSignalTypes(signals));
                }

                RedundancyRank redundancy;
                if (arguments.GetEnumValueForArgument(RedundancyArgument, out redundancy))
                {
                    connections = connections.Where(x => x.Redundancy.Equals(redundancy));
                }

                // The verbose switch takes no value; its presence alone chooses detailed output
                // over a summary.
                bool verbose = arguments.ArgumentIsPresent(VerboseArgument);
                connectionsPrinter.Print(connections, verbose);
            }
            catch (Exception x)
            {
                // Errors from resolving hosts, parsing arguments or enumerating filters all end up
                // here.
                Console.WriteLine("Encountered an error printing static connections: " + x.Message);
            }
        }
    }
}
