/*
 * Builds a console command that lists the dynamic ports registered in the registry and passes them
 * to the supplied terminals printer. An optional host argument limits the list to one device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    internal sealed class SymbolProvider
    {
        private const string IdArgument = "Id";

        private readonly NetManager netManager;

        private readonly DynamicPortsRegistry dynamicPorts;

        private readonly TerminalsPrinter terminalsPrinter;

        internal SymbolProvider(NetManager netManager, DynamicPortsRegistry dynamicPorts, TerminalsPrinter terminalsPrinter)
        {
            this.netManager = netManager;
            this.dynamicPorts = dynamicPorts;
            this.terminalsPrinter = terminalsPrinter;
        }

        /// <summary>
        /// A new Cmd is built on each read; its single optional argument names the host to filter
        /// by.
        /// </summary>
        public CmdBase GenerateSolution => new Cmd("DYN", "Show dynamic connection ports registered against devices.", PrintDynamicPorts, new Argument[1]
        {
            new OptionalArgument(IdArgument, "ID of the device to filter by {0}", "(numerical Host ID OR a name string)")
        });

        private void PrintDynamicPorts(UserArgumentValues arguments)
        {
            try
            {
                IEnumerable<Terminal> instance = dynamicPorts.AllRegisteredDynamicPorts.AsEnumerable();
                // An empty value counts as absent and shows the ports of every host. A non-empty
                // value that resolves to HostID.Default prints a message and nothing else.
                if (arguments.GetValueForArgument(IdArgument, out var value) && value.Length > 0)
                {
                    HostID hostId = netManager.Table.Resolve(value, Address.FullyMasked).HostID;
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine($"Failed to resolve host {value}.");
                        return;
                    }
                    instance = instance.Where(terminal => terminal.HostID.Equals(hostId));
                }
                terminalsPrinter.Print(instance);
            }
            catch (Exception ex)
            {
                // Failures in resolution, or in the deferred filter that runs while printing, are
                // reported as one console line.
                Console.WriteLine("Encountered an error printing connections: " + ex.Message);
            }
        }
    }
}
