/*
 * Implements the "DYN" command, which prints the dynamic ports held in the registry through the
 * shared TerminalsPrinter. An optional device ID narrows the list to ports registered against that
 * host. The ID is resolved through the network table with a fully masked address. Resolution
 * failures and exceptions are reported on the console instead of printing.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    /// <summary>
    /// Command to show dynamic connection ports registered against devices.
    /// </summary>
    sealed class DynPortsCmd
    {
        private const string IdArg = "Id";


        private readonly NetManager netManager;
        private readonly DynamicPortsRegistry registry;
        private readonly TerminalsPrinter terminalsPrinter;

        internal DynPortsCmd(NetManager netManager, DynamicPortsRegistry registry,
            TerminalsPrinter terminalsPrinter)
        {
            this.netManager = netManager;
            this.registry = registry;
            this.terminalsPrinter = terminalsPrinter;
        }

        public CmdBase Command =>
            new Cmd("DYN", "Show dynamic connection ports registered against devices.", Execute,
                new Argument[]
                {
                    new OptionalArgument(IdArg, "ID of the device to filter by {0}",
                        "(numerical Host ID OR a name string)")
                });

        private void Execute(UserArgumentValues args)
        {
            try
            {
                var terminals = registry.AllRegisteredDynamicPorts.AsEnumerable();

                // An empty ID string is treated the same as no ID, so every registered port is
                // printed.
                if (args.GetValueForArgument(IdArg, out string hostIDString) &&
                    hostIDString.Length > 0)
                {
                    HostID hostID = netManager.Table.Resolve(hostIDString, Address.FullyMasked).HostID;
                    // HostID.Default marks a name or number that did not resolve to any host.
                    if (hostID.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", hostIDString));
                        return;
                    }

                    // The filter is lazy and runs only when the printer enumerates it, so
                    // exceptions raised there are still caught below.
                    terminals = terminals.Where(terminal => terminal.HostID.Equals(hostID));
                }

                this.terminalsPrinter.Print(terminals);
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("Encountered an error printing connections: {0}", e.Message));
            }
        }
    }
}
