/*
 * Provides the DYN console command, which lists the dynamic ports held in a DynamicPortsRegistry,
 * optionally only those registered for one host. OpenIcon builds the command bound to
 * ShowDynamicPorts. That method resolves the optional ID through the network table, filters the
 * registry's ports by the resulting host ID, and hands them to the TerminalsPrinter supplied by
 * the caller. Errors are caught and written to the console.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using Connections = PRIRORA.SolraLor.Connections;
using Diagnostics = PRIRORA.SolraLor.Diagnostics;

namespace SolraLor
{
    //
    // Algorithms describe and process dynamic (circuit) connections on the network.
    //
    internal sealed class TextFileSettingsConditionSet
    {
        //
        // Argument remarks and names:
        //
        private const string IdArgument = "Id";


        private readonly NetManager net;
        private readonly Connections.DynamicPortsRegistry portsRegistry;
        private readonly Diagnostics.Connections.TerminalsPrinter terminalsPrinter;


        internal TextFileSettingsConditionSet(NetManager net, Connections.DynamicPortsRegistry portsRegistry,
                                              Diagnostics.Connections.TerminalsPrinter terminalsPrinter)
        {
            this.net = net;
            this.portsRegistry = portsRegistry;
            this.terminalsPrinter = terminalsPrinter;
        }

        /// <summary>
        /// The Cmd is built anew on each read. Its argument name comes from IdArgument, which
        /// ShowDynamicPorts also queries.
        /// </summary>
        public CmdBase OpenIcon
        {
            get
            {
                return new Cmd(
                    "DYN",
                    "Show dynamic connection ports registered against devices.",
                    ShowDynamicPorts,
                    new OptionalArgument(IdArgument, "ID of the device to filter by {0}", "(numerical Host ID OR a name string)")
                    );
            }
        }

        private void ShowDynamicPorts(UserArgumentValues args)
        {
            try
            {
                var ports = portsRegistry.AllRegisteredDynamicPorts.AsEnumerable();

                string idString;
                // An empty ID is treated the same as no ID, so every registered port is printed.
                if (args.GetValueForArgument(IdArgument, out idString) && idString.Length > 0)
                {
                    var hostId = net.Table.Resolve(idString, Address.FullyMasked).HostID;
                    // HostID.Default marks a failed resolve. In that case the command stops with a
                    // message instead of printing an empty list.
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", idString));
                        return;
                    }

                    ports = ports.Where(p => p.HostID.Equals(hostId));
                }

                terminalsPrinter.Print(ports);
            }
            catch (Exception exc)
            {
                Console.WriteLine("Encountered an error printing connections: " + exc.Message);
            }
        }
    }
}
