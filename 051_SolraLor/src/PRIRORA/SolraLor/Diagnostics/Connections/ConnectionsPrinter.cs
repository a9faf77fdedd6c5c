/*
 * Renders connections as a console table. BuildTabulator pairs each column header with a function
 * that pulls a value from a Connection, in two groups. The constructor builds this tabulator once
 * per printer. Print then hands a sequence and a verbose flag to the tabulator and writes the
 * result.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Connections;

namespace PRIRORA.SolraLor.Diagnostics.Connections
{
    public class ConnectionsPrinter
    {
        private readonly Tabulator<Connection> tabulator;

        public ConnectionsPrinter(NetManager netManager)
        {
            tabulator = BuildTabulator(netManager);
        }

        /// <summary>
        /// The from and to columns follow the connection's SignalFlows. When it is Tx, from is
        /// TerminalA and to is TerminalB; for any other value the two swap.
        /// </summary>
        public static Tabulator<Connection> BuildTabulator(NetManager netManager)
        {
            // Terminals are described with the SingleLine flag so that each one fits in a single
            // table cell.
            Func<Terminal, string> describeTerminal = terminal => terminal.ToDecoratedString(DecoratedStringFlags.SingleLine);

            // Add the 'To' and 'From' columns a bit apart from the rest of the Connection info for readability.
            return new Tabulator<Connection>(
                new[]
                {
                    new ColumnDefinition<Connection>(
                        "class", instance => instance.Classification),
                    new ColumnDefinition<Connection>(
                        "from", instance => describeTerminal(instance.FromTerminal)),
                    new ColumnDefinition<Connection>(
                        "to", instance => describeTerminal(instance.ToTerminal))
                },
                new[]
                {
                    new ColumnDefinition<Connection>(
                        "status", instance => instance.NetStatus),
                    new ColumnDefinition<Connection>(
                        "carries", instance => instance.CarriedSignals),
                    new ColumnDefinition<Connection>(
                        "virtual?", instance => instance.IsVirtual.ToCheckMarkString()),
                    new ColumnDefinition<Connection>(
                        "rank", instance => instance.Redundancy),
                    new ColumnDefinition<Connection>(
                        "tags", instance => instance.TagsString)
                });
        }

        /// <summary>
        /// The sequence is enumerated inside Tabulate, so any lazy filters a caller chained onto it
        /// run here.
        /// </summary>
        public void Print(IEnumerable<Connection> connections, bool verbose)
        {
            Console.WriteLine(tabulator.Tabulate(connections, verbose));
        }
    }
}
