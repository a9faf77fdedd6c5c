/*
 * Builds a console command that lists static connections from the net manager's table, narrowed by
 * optional user arguments, and hands the result to a connections printer. The printer is created
 * in the constructor from the same net manager, so both work against the same table. Each filter
 * is chained as a lazy Where clause, so nothing is evaluated until the printer enumerates the
 * sequence. Any exception, whether from host resolution or from that deferred enumeration, is
 * caught and reported as one console line.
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
    internal sealed class MemorySettings
    {
        private const string FromArgument = "A";

        private const string ToArgument = "B";

        private const string ClassificationArgument = "classification";

        private const string SignalArgument = "signal";

        private const string RedundancyArgument = "redundancy";

        private const string VerboseArgument = "verbose";

        private readonly NetManager netManager;

        private readonly ConnectionsPrinter connectionsPrinter;

        internal MemorySettings(NetManager netManager)
        {
            this.netManager = netManager;
            connectionsPrinter = new ConnectionsPrinter(netManager);
        }

        /// <summary>
        /// A new Cmd is built on every read of this property. Its six arguments are two optional
        /// host names, three switch values and one verbose switch.
        /// </summary>
        public CmdBase ProcessTemplate => new Cmd("STATic", "Show static connections between devices.", PrintStaticConnections, new Argument[6]
        {
            new OptionalArgument("A", "From device {0}.", "(numerical Host ID OR a name string)"),
            new OptionalArgument("B", "To device {0}.", "(numerical Host ID OR a name string)"),
            new SwitchValueArgument('c', ClassificationArgument, "Classification of the connection."),
            new SwitchValueArgument('s', SignalArgument, "Signals supported by the connection(s)."),
            new SwitchValueArgument('r', RedundancyArgument, "Redundancy of the connection(s) (\"main\" or \"backup\"."),
            new SwitchArgument('v', VerboseArgument, "Display verbose information instead of a summary.")
        });

        private void PrintStaticConnections(UserArgumentValues arguments)
        {
            try
            {
                IEnumerable<Connection> enumerable = netManager.Table.Connections;
                HostID fromHost = HostID.Default;
                // If A is given but resolves to HostID.Default, the command stops with a message
                // instead of printing an unfiltered list.
                if (arguments.GetValueForArgument("A", out var value))
                {
                    fromHost = netManager.Table.Resolve(value, Address.FullyMasked).HostID;
                    if (fromHost.Equals(HostID.Default))
                    {
                        Console.WriteLine("Could not resolve Host '" + value + "'");
                        return;
                    }
                    enumerable = enumerable.Where(connection => connection.NetID.TerminatesAtHost(fromHost));
                }
                // Unlike A, an empty or unresolvable B is silently ignored. A B that resolves to
                // the same host as A adds no second, identical filter.
                if (arguments.GetValueForArgument("B", out var value2) && value2.Length > 0)
                {
                    HostID toHost = netManager.Table.Resolve(value2, Address.FullyMasked).HostID;
                    if (!toHost.Equals(HostID.Default) && !toHost.Equals(fromHost))
                    {
                        enumerable = enumerable.Where(connection => connection.NetID.TerminatesAtHost(toHost));
                    }
                }
                if (arguments.GetValueForArgument(ClassificationArgument, out string classification))
                {
                    // The match is an exact, case-sensitive comparison against the
                    // Classification's ToString text.
                    enumerable = enumerable.Where(connection => connection.Classification.ToString().Equals(classification));
                }
                if (arguments.GetEnumValueForArgument<Signals>(SignalArgument, out Signals signals))
                {
                    enumerable = enumerable.Where(connection => connection.CarriesSignalTypes(signals));
                }
                if (arguments.GetEnumValueForArgument<RedundancyRank>(RedundancyArgument, out RedundancyRank redundancy))
                {
                    enumerable = enumerable.Where(connection => connection.Redundancy.Equals(redundancy));
                }
                // Verbose is decided only by whether the switch is present; it carries no value.
                bool verbose = arguments.ArgumentIsPresent(VerboseArgument);
                connectionsPrinter.Print(enumerable, verbose);
            }
            catch (Exception ex)
            {
                // Because the filters are deferred, errors they raise surface inside Print and are
                // still caught here.
                Console.WriteLine("Encountered an error printing static connections: " + ex.Message);
            }
        }
    }
}
