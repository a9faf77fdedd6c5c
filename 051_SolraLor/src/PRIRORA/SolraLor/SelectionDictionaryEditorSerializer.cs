/*
 * Builds the "DYN" server console command, which lists the dynamic ports registered in a
 * DynamicPortsRegistry. An optional Id resolved through the NetManager's table restricts the list
 * to one host, and a supplied TerminalsPrinter writes the result. Failures are reported on the
 * console instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Server console command
    /// </summary>
    internal sealed class SelectionDictionaryEditorSerializer
    {
        /// <summary>
        /// <c>Id</c>
        /// </summary>
        private const string IdArgument = "Id";

        /// <summary>
        /// Local <see cref="NetManager"/>.
        /// </summary>
        private readonly NetManager netManager;

        /// <summary>
        /// <see cref="DynamicPortsRegistry"/> to query.
        /// </summary>
        private readonly DynamicPortsRegistry dynamicPortsRegistry;

        /// <summary>
        /// Prints the contents of a connections table.
        /// </summary>
        private readonly TerminalsPrinter terminalsPrinter;

        /// <summary>
        /// All three collaborators are passed in rather than created, so the printer may be shared
        /// with other commands.
        /// </summary>
        internal SelectionDictionaryEditorSerializer(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry, TerminalsPrinter terminalsPrinter)
        {
            this.netManager = netManager;
            this.dynamicPortsRegistry = dynamicPortsRegistry;
            this.terminalsPrinter = terminalsPrinter;
        }

        /// <summary>
        /// A new Cmd is built on each get, with a single optional Id argument.
        /// </summary>
        public CmdBase LoadMenu
        {
            get
            {
                return new Cmd("DYN", "Show dynamic connection ports registered against devices.",
                    ShowDynamicPorts,
                    new OptionalArgument(IdArgument, "ID of the device to filter by {0}", "(numerical Host ID OR a name string)")
                );
            }
        }

        /// <summary>
        /// Takes every registered dynamic port, adds an optional host filter, and prints the
        /// result. The filter is lazy, so it runs inside Print.
        /// </summary>
        private void ShowDynamicPorts(UserArgumentValues args)
        {
            try
            {
                IEnumerable<Terminal> terminals = dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable();

                // An empty Id is treated as absent, and every registered port is listed.
                if (args.GetValueForArgument(IdArgument, out string id) && id.Length > 0)
                {
                    // Resolution uses the full address only; an unresolved name yields
                    // HostID.Default.
                    HostID hostId = netManager.Table.Resolve(id, Address.FullyMasked).HostID;
                    // An unresolved Id stops the command after the message, and nothing is
                    // printed.
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine(string.Format("Failed to resolve host {0}.", id));
                        return;
                    }

                    terminals = terminals.Where(terminal => terminal.HostID.Equals(hostId));
                }

                terminalsPrinter.Print(terminals);
            }
            catch (Exception e)
            {
                // Catches errors from resolution and from enumerating the lazy filter during
                // Print.
                Console.WriteLine("Encountered an error printing connections: " + e.Message);
            }
        }
    }
}
