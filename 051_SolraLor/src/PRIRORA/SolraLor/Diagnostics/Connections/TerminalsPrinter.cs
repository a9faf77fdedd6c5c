/*
 * Renders terminals as a console table of host, port and protocol, where the protocol is looked up
 * for each terminal in a DynamicPortsRegistry. The constructor takes that registry from
 * CoreComponentsImporter.ConnectionsManager, while the static BuildTabulator lets a caller supply
 * its own.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.SolraLor.Connections;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Diagnostics.Connections
{
    public class TerminalsPrinter
    {
        private readonly Tabulator<Terminal> tabulator;

        public TerminalsPrinter(NetManager netManager)
        {
            PriroraAssert.Assert(netManager != null);
            tabulator = BuildTabulator(netManager, CoreComponentsImporter.ConnectionsManager.DynamicPortsRegistry);
        }

        public static Tabulator<Terminal> BuildTabulator(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry)
        {
            PriroraAssert.Assert(netManager != null);
            return new Tabulator<Terminal>(
                new ColumnDefinition<Terminal>("host", instance => instance.HostID.ToDecoratedString(DecoratedStringFlags.SingleLine)),
                new ColumnDefinition<Terminal>("port", instance => instance.Port),
                new ColumnDefinition<Terminal>("protocol",
                        instance =>
                        {
                            CommunicationsProtocol communicationsProtocol;
                            // GetProtocol's return value reports whether the terminal has a
                            // registered protocol; when it does not, the cell value is null
                            // instead of a protocol.
                            if (!dynamicPortsRegistry.GetProtocol(instance, out communicationsProtocol))
                            {
                                return null;
                            }

                            return communicationsProtocol;
                        }));
        }

        public void Print(IEnumerable<Terminal> terminals)
        {
            PriroraAssert.Assert(terminals != null);
            // Terminal tables are always tabulated with verbose set to false.
            Console.WriteLine(tabulator.Tabulate(terminals, false));
        }
    }
}
