/*
 * Exposes a console command, "DYN", that prints the dynamic ports in the registry. An optional Id
 * argument narrows the list to one device. The handler resolves the given name or numeric ID
 * through the net manager's table and passes the filtered terminals to the terminals printer. Any
 * exception is reported on the console instead of being thrown.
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
    // ReSharper disable PossibleMultipleEnumeration
    internal sealed class DirectoryTableDirectoryManager
    {
        private const string IdArgument = "Id";

        private readonly NetManager netManager;
        private readonly DynamicPortsRegistry dynamicPortsRegistry;
        private readonly TerminalsPrinter terminalsPrinter;

        internal DirectoryTableDirectoryManager(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry,
                                                TerminalsPrinter terminalsPrinter)
        {
            this.netManager = netManager;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.terminalsPrinter = terminalsPrinter;
        }

        public CmdBase DisconnectEditor
        {
            get
            {
                return new Cmd("DYN",
                    "Show dynamic connection ports registered against devices.",
                    new CmdArgsDelegate(PrintDynamicPorts),
                    new OptionalArgument(IdArgument, "ID of the device to filter by {0}",
                                         "(numerical Host ID OR a name string)"));
            }
        }

        private void PrintDynamicPorts(UserArgumentValues arguments)
        {
            try
            {
                IEnumerable<Terminal> terminals = dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();
                string hostName;
                // An empty Id is treated as absent, so the command then lists the ports of all
                // devices.
                if (arguments.GetValueForArgument(IdArgument, out hostName) && hostName.Length > 0)
                {
                    HostID host = netManager.Table.Resolve(hostName, Address.FullyMasked).HostID;
                    // Resolve signals a failed lookup by returning HostID.Default, so an unknown
                    // name ends the command after a message.
                    if (host.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", hostName));
                        return;
                    }
                    // The filter is deferred and only runs when the printer enumerates the
                    // terminals, which still happens inside the try block.
                    terminals = terminals.Where(x => x.HostID.Equals(host));
                }
                terminalsPrinter.Print(terminals);
            }
            catch (Exception x)
            {
                // Only the exception message is printed; the stack trace is not shown.
                Console.WriteLine("Encountered an error printing connections: " + x.Message);
            }
        }
    }
}
