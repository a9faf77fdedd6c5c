/*
 * Builds the DYN console command, which lists the dynamic ports held by the registry. Given an Id
 * argument, it keeps only the ports whose HostID matches the host that the network table resolves
 * from that text. The command returned by Command calls back into PrintDynamicPorts, which passes
 * the filtered sequence to the shared terminals printer and turns any exception into a console
 * line.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class DynamicPortsCmd
    {
        private const string idArgument = "Id";

        private readonly NetManager netManager;
        private readonly DynamicPortsRegistry dynamicPortsRegistry;
        private readonly TerminalsPrinter terminalsPrinter;

        internal DynamicPortsCmd(NetManager networkManager, DynamicPortsRegistry registry, TerminalsPrinter terminalsPrinter)
        {
            netManager = networkManager;
            dynamicPortsRegistry = registry;
            this.terminalsPrinter = terminalsPrinter;
        }

        public CmdBase Command
        {
            get
            {
                return new Cmd("DYN", "Show dynamic connection ports registered against devices.",
					PrintDynamicPorts,
                    new OptionalArgument(idArgument, "ID of the device to filter by {0}",
                        "(numerical Host ID OR a name string)"));
            }
        }

        private void PrintDynamicPorts(UserArgumentValues args)
        {
            try
            {
                var terminals = dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();

                // An Id given as an empty string counts as no Id, so every registered port is
                // printed.
                if (args.GetValueForArgument(idArgument, out string hostStr) && hostStr.Length > 0)
                {
                    var hostID = (netManager.Table.Resolve(hostStr, Address.FullyMasked)).HostID;
                    // A HostID equal to HostID.Default is taken as a failed resolve, so the
                    // command prints a message instead of an empty list.
                    if (hostID.Equals(HostID.Default))
                    {
                        Console.WriteLine($"Failed to resolve host {hostStr}.");
                        return;
                    }
                    // Where is lazy, so this filter runs only when the printer enumerates the
                    // sequence, which is still inside the try block.
                    terminals = terminals.Where(t => t.HostID.Equals(hostID));
                }

                terminalsPrinter.Print(terminals);
            }
            catch (Exception e)
            {
                Console.WriteLine("Encountered an error printing connections: " + e.Message);
            }
        }

    }
}
