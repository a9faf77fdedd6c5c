/*
 * Builds the "STATic" server console command, which lists the static connections held in the local
 * NetManager's table. Each optional argument the user supplies narrows the list with one more LINQ
 * filter, and the combined query goes to a ConnectionsPrinter as a summary or verbose listing.
 * Resolution failures and exceptions are reported on the console, so the command itself never
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Server console command
    /// </summary>
    internal sealed class BuilderInvokerEditorSerializer
    {
        /// <summary>
        /// <c>A</c>
        /// </summary>
        private const string FromArgument = "A";
        /// <summary>
        /// <c>B</c>
        /// </summary>
        private const string ToArgument = "B";
        /// <summary>
        /// <c>classification</c>
        /// </summary>
        private const string ClassificationArgument = "classification";
        /// <summary>
        /// <c>signal</c>
        /// </summary>
        private const string SignalArgument = "signal";
        /// <summary>
        /// <c>redundancy</c>
        /// </summary>
        private const string RedundancyArgument = "redundancy";
        /// <summary>
        /// <c>verbose</c>
        /// </summary>
        private const string VerboseArgument = "verbose";

        /// <summary>
        /// Local <see cref="NetManager"/>.
        /// </summary>
        private readonly NetManager netManager;

        /// <summary>
        /// Prints the contents of a connections table.
        /// </summary>
        private readonly ConnectionsPrinter connectionsPrinter;

        /// <summary>
        /// The printer is built from the same NetManager, so it reads the same table that the
        /// command filters.
        /// </summary>
        internal BuilderInvokerEditorSerializer(NetManager netManager)
        {
            this.netManager = netManager;

            connectionsPrinter = new ConnectionsPrinter(netManager);
        }

        /// <summary>
        /// A new Cmd is built on each get: A and B are optional positional host arguments, the c, s
        /// and r switches take values, and v is a plain flag. The parsed values go to
        /// ShowStaticConnections.
        /// </summary>
        public CmdBase ConnectDatabase
        {
            get
            {
                return new Cmd("STATic", "Show static connections between devices.",
                    ShowStaticConnections,
                    new OptionalArgument(FromArgument, "From device {0}.", "(numerical Host ID OR a name string)"),
                    new OptionalArgument(ToArgument, "To device {0}.", "(numerical Host ID OR a name string)"),
                    new SwitchValueArgument('c', ClassificationArgument,
                        "Classification of the connection."),
                    new SwitchValueArgument('s', SignalArgument,
                        "Signals supported by the connection(s)."),
                    new SwitchValueArgument('r', RedundancyArgument,
                        "Redundancy of the connection(s) (\"main\" or \"backup\"."),
                    new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary.")
                );
            }
        }

        /// <summary>
        /// Starts from every connection in the table and chains lazy Where filters, so nothing is
        /// enumerated until Print runs. Errors raised while filtering or printing therefore still
        /// land in the catch below.
        /// </summary>
        private void ShowStaticConnections(UserArgumentValues args)
        {
            try
            {
                IEnumerable<Connections.Connection> connections = netManager.Table.Connections;

                // Stays Default when A is absent, so the B check below can compare against it
                // either way.
                HostID fromHost = HostID.Default;
                if (args.GetValueForArgument(FromArgument, out string from))
                {
                    // If host1 is provided, resolve it and filter it
                    // Resolve using only the FULL address name (Not just partial one, this is necessary to distinguish better Host names)
                    fromHost = netManager.Table.Resolve(from, Address.FullyMasked).HostID;
                    // An unresolved A stops the command after the message, and nothing is printed.
                    if (fromHost.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + from + "'");
                        return;
                    }

                    // Keeps only connections whose NetID reports TerminatesAtHost for the resolved
                    // A host.
                    connections = connections.Where(connection => connection.NetID.TerminatesAtHost(fromHost));
                }

                // Unlike A, an empty, unresolved or identical B adds no filter and prints no
                // message. For example, A=5 with B=5 gives the same list as A=5 alone.
                if (args.GetValueForArgument(ToArgument, out string to) && to.Length > 0)
                {
                    // If host2 is provided, resolve it and filter it
                    // Resolve using only the FULL address name (Not just partial one, this is necessary to distinguish better Host names)
                    HostID toHost = netManager.Table.Resolve(to, Address.FullyMasked).HostID;
                    if (!toHost.Equals(HostID.Default) && !toHost.Equals(fromHost))
                        connections = connections.Where(connection => connection.NetID.TerminatesAtHost(toHost));
                }

                // Compares the classification's ToString text with an ordinal, case-sensitive
                // Equals, so the user must type the name exactly.
                if (args.GetValueForArgument(ClassificationArgument, out string classification))
                    connections = connections.Where(connection => connection.Classification.ToString().Equals(classification));

                // The filter is applied only when the text parses as a Signals value;
                // CarriesSignalTypes decides which connections match.
                if (args.GetEnumValueForArgument(SignalArgument, out Signals signals))
                    connections = connections.Where(connection => connection.CarriesSignalTypes(signals));

                if (args.GetEnumValueForArgument(RedundancyArgument, out RedundancyRank redundancy))
                    connections = connections.Where(connection => connection.Redundancy.Equals(redundancy));

                // Verbose needs only the switch to be present; it takes no value.
                bool verbose = args.ArgumentIsPresent(VerboseArgument);

                // Enumerates the chained query here, applying every filter added above.
                connectionsPrinter.Print(connections, verbose);
            }
            catch (Exception e)
            {
                // Only the exception message is shown; the command ends without printing any
                // connections.
                Console.WriteLine("Encountered an error printing static connections: " + e.Message);
            }
        }
    }
}
