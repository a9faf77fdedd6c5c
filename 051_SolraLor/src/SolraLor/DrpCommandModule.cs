/*
 * Builds the "DYN" console command, which prints the dynamic connection ports held in the
 * registry, optionally narrowed to one host. The delegate starts from every registered port,
 * resolves the optional Id argument through the network table, filters the ports by the resulting
 * HostID and hands the sequence to the terminals printer. Any exception is caught and written to
 * the console instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Commands to allow user to view, set and delete dynamic registered connections (drc).
    /// </summary>
    internal sealed class DrpCommandModule
    {
        private const String argNameId = "Id";

        private readonly NetManager netManager;
        private readonly DynamicPortsRegistry registry;
        private readonly TerminalsPrinter printer;

        /// <summary>
        /// The registry and printer are supplied by the caller (IoCommandModule passes in its own)
        /// rather than created here.
        /// </summary>
        internal DrpCommandModule(NetManager netManager, DynamicPortsRegistry registry, TerminalsPrinter printer)
        {
            this.netManager = netManager;
            this.registry = registry;
            this.printer = printer;
        }

        /// <summary>
        /// A command to view dynamic registered connections.
        /// </summary>
        public CmdBase DrpCmd
        {
            get
            {
                return new Cmd("DYN", "Show dynamic connection ports registered against devices.", DrpCmdDelegate,
                new Argument[] { 
                    new OptionalArgument(argNameId, "ID of the device to filter by {0}", IoCommandModule.argNameHostLabelString)
                });
            }
        }

        private void DrpCmdDelegate(UserArgumentValues argumentValues)
        {
            try
            {   
                IEnumerable<Terminal> registeredPorts = registry.AllRegisteredDynamicPorts.AsEnumerable();

                String argNameIdValue;
                // An empty Id string is treated the same as no Id, so every registered port is
                // printed.
                if (argumentValues.GetValueForArgument(argNameId, out argNameIdValue) && argNameIdValue.Length > 0)
                {
                    HostID hostId = netManager.Table.Resolve(argNameIdValue, Address.FullyMasked).HostID;
                    // Resolve reports failure by returning HostID.Default rather than throwing, so
                    // the command stops here instead of filtering by that value.
                    if (hostId.Equals(HostID.Default))
                    {
                        Console.WriteLine(String.Format("Failed to resolve host {0}.", argNameIdValue));
                        return;
                    }

                    // Where is deferred: the filter only runs when the printer enumerates the
                    // sequence, which still happens inside this try block.
                    registeredPorts = registeredPorts.Where(t => t.HostID.Equals(hostId));
                }

                printer.Print(registeredPorts);
            }
            catch (Exception e) { Console.WriteLine("Encountered an error printing connections: " + e.Message); }
        }
    }
}
