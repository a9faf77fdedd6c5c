/*
 * Lists the dynamic connection ports held by the registry, optionally narrowed to one host. The
 * optional ID text is resolved through the net manager's table into a HostID. The registry's ports
 * are filtered lazily by that ID and then handed to the terminals printer.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    internal sealed class DynamicConnectionsCommand
    {
        private const string IdArgument = "Id";
        private readonly NetManager netManager;
        private readonly DynamicPortsRegistry dynamicPortsRegistry;
        private readonly TerminalsPrinter terminalsPrinter;

        internal DynamicConnectionsCommand(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry, TerminalsPrinter terminalsPrinter)
        {
            this.netManager = netManager;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.terminalsPrinter = terminalsPrinter;
        }

        public CmdBase Cmd
        {
            get
            {
                return new Cmd(
                    "DYN",
                    "Show dynamic connection ports registered against devices.",
                    Execute,
                    new OptionalArgument(
                        IdArgument,
                        "ID of the device to filter by {0}", "(numerical Host ID OR a name string)"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                // AsEnumerable lets the optional Where below wrap the sequence without copying it.
                // Nothing is evaluated until the printer enumerates it.
                var terminals = dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();
                string hostSearchString;
                // An empty ID string counts as no filter, so every registered port is printed.
                if (args.GetValueForArgument(IdArgument, out hostSearchString) && hostSearchString.Length > 0)
                {
                    var hostId = netManager.Table.Resolve(hostSearchString, Address.FullyMasked).HostID;
                    // A resolved HostID equal to HostID.Default is treated as an unresolved host,
                    // and the command stops without printing any ports.
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", hostSearchString));
                        return;
                    }

                    terminals = terminals.Where(t => t.HostID.Equals(hostId));
                }
                
                terminalsPrinter.Print(terminals);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Encountered an error printing connections: " + ex.Message);
            }
        }
    }
}
