/*
 * Implements the "STATic" command. It starts from every connection in the network table and
 * narrows the set by up to five optional criteria: source host, destination host, classification
 * text, signal types and redundancy rank. Each criterion adds a lazy Where to the same sequence.
 * Nothing is evaluated until ConnectionsPrinter enumerates it. An unresolvable source host stops
 * the command, and any exception is reported as one console line.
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
    /// <summary>
    /// Command to list or find a device's static connections to other networked entities
    /// </summary>
    sealed class StaticsCmd
    {
        private const string FromArg = "A";
        private const string ToArg = "B";
        private const string ClassificationSwitch = "classification";
        private const string SignalSwitch = "signal";
        private const string RedundancySwitch = "redundancy";
        private const string VerboseSwitch = "verbose";

        private readonly NetManager netManager;
        private readonly ConnectionsPrinter connectionsPrinter;

        internal StaticsCmd(NetManager s)
        {
            netManager = s;
            connectionsPrinter = new ConnectionsPrinter(s);
        }

        public CmdBase Command =>
            new Cmd(
                "STATic", "Show static connections between devices.", Execute, new Argument[]
                {
                    new OptionalArgument(FromArg, "From device {0}.", "(numerical Host ID OR a name string)"),
                    new OptionalArgument(ToArg, "To device {0}.", "(numerical Host ID OR a name string)"),
                    // switches:
                    new SwitchValueArgument('c', ClassificationSwitch, "Classification of the connection."),
                    new SwitchValueArgument('s', SignalSwitch, "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', RedundancySwitch,
                        "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', VerboseSwitch, "Display verbose information instead of a summary.")
                });

        private void Execute(UserArgumentValues args)
        {
            try
            {
                IEnumerable<Connection> staticConnections = netManager.Table.Connections;

                // Stays HostID.Default when A is absent; the B filter compares against this value.
                HostID fromHost = HostID.Default;
                // Unlike B, an empty A value is not skipped; it is passed to Resolve like any
                // other.
                if (args.GetValueForArgument("A", out string fromHostString))
                {
                    fromHost =
                        netManager.Table.Resolve(fromHostString, Address.FullyMasked).HostID;
                    if (fromHost.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Could not resolve Host '{0}'", (object) fromHostString));
                        return;
                    }

                    // Keeps connections whose NetID terminates at the source host.
                    staticConnections =
                        staticConnections.Where(connection => connection.NetID.TerminatesAtHost(fromHost));
                }

                if (args.GetValueForArgument("B", out string toHostString) && toHostString.Length > 0)
                {
                    HostID toHost =
                        netManager.Table.Resolve(toHostString, Address.FullyMasked).HostID;
                    // An unresolvable B, or a B naming the same host as A, is silently ignored
                    // rather than reported. Giving A and B as the same device therefore leaves
                    // only the A filter. Two different hosts keep only connections that terminate
                    // at both.
                    if (!toHost.Equals(HostID.Default) &&
                        !toHost.Equals(fromHost))
                        staticConnections =
                            staticConnections.Where(connection => connection.NetID.TerminatesAtHost(toHost));
                }

                // Compares the classification's ToString text with plain, case-sensitive string
                // equality, so the value must match that text exactly.
                if (args.GetValueForArgument(ClassificationSwitch, out string classification))
                    staticConnections = staticConnections.Where(connection =>
                        connection.Classification.ToString().Equals(classification));

                // Only values that parse as the Signals enum apply this filter; otherwise the
                // switch has no effect.
                if (args.GetEnumValueForArgument<Signals>(SignalSwitch, out Signals signals))
                    staticConnections =
                        staticConnections.Where(connection => connection.CarriesSignalTypes(signals));

                // Keeps only connections whose redundancy rank equals the parsed value exactly.
                if (args.GetEnumValueForArgument<RedundancyRank>(RedundancySwitch, out RedundancyRank redundancy))
                    staticConnections =
                        staticConnections.Where(connection => connection.Redundancy.Equals(redundancy));

                bool verbose = args.ArgumentIsPresent(VerboseSwitch);

                // This is where all chained filters first run, so their exceptions are caught by
                // the handler below.
                this.connectionsPrinter.Print(staticConnections, verbose);
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Encountered an error printing static connections: {0}",
                    (object) ex.Message));
            }
        }
    }
}
