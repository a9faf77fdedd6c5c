/*
 * Provides the DYN console command, which lists the dynamic ports held in the registry, optionally
 * narrowed to one device. The handler resolves the optional Id argument to a host and filters the
 * registry's terminals by that host. It then passes them to the shared TerminalsPrinter, and any
 * exception is reported as a one-line message.
 */
using PRIRORA.NetworkTypes.Redundancy;
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    internal sealed class FindDynamicConnectionsCommands
    {
        private readonly NetManager netManager;
        private readonly DynamicPortsRegistry _dynamicPortsRegistry;
        private readonly TerminalsPrinter terminalsPrinter;

        internal FindDynamicConnectionsCommands(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry, TerminalsPrinter terminalsPrinter)
        {
            this.netManager = netManager;
            _dynamicPortsRegistry = dynamicPortsRegistry;
            this.terminalsPrinter = terminalsPrinter;
        }

        public CmdBase ShowDynamicPortsCommand
        {
            get
            {
                // A new Cmd object is built on every read of this property.
                return new Cmd("DYN", "Show dynamic connection ports registered against devices.", ShowDynamicPorts,
                    new OptionalArgument(Id, "ID of the device to filter by {0}", "(numerical Host ID OR a name string)"));
            }
        }

        const string Id = "Id";
        private void ShowDynamicPorts(UserArgumentValues arguments)
        {
            try
            {
                var terminals = _dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();

                string deviceName;
                // A missing or empty Id leaves the list unfiltered, so every registered dynamic
                // port is shown.
                if (arguments.GetValueForArgument(Id, out deviceName) && deviceName.Length > 0)
                {
                    var addressMask = netManager.Table.Resolve(deviceName, Address.FullyMasked);

                    HostID hostId = addressMask.HostID;

                    // A HostID equal to HostID.Default after resolution means the name or number
                    // did not resolve, so the command prints a message and shows no table.
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", hostId));
                        return;
                    }
                    // The filter is deferred and only runs when the printer enumerates the
                    // terminals, inside this try block.
                    terminals = terminals.Where(terminal => terminal.HostID.Equals(hostId));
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
