/*
 * Registers a "DYN" console command that lists the dynamic ports held by DynamicPortsRegistry. The
 * list can be filtered by one host, whose name is resolved through the NetManager's table. Each
 * terminal is printed with its protocol. Terminals for which GetProtocol returns false are
 * skipped.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

using PRIRORA.CmdInterp;

namespace SolraLor
{
    /// <summary>
    /// Print dynamic connections command.
    /// </summary>
    [Export(typeof(ConnectionsCommand))]
    internal sealed class DynamicConnectionPortsCommand : ConnectionsCommand
    {
        #region Construction

        /// <summary>
        /// Both dependencies are supplied by the composition container.
        /// </summary>
        [ImportingConstructor]
        private DynamicConnectionPortsCommand(PRIRORA.SolraLor.NetManager netServer, DynamicPortsRegistry portsRegistry)
        {
            netManager = netServer;
            dynamicPortsRegistry = portsRegistry;
        }

        #endregion

        #region MethodCmd

        /// <summary>
        /// Command object to pass to command interpreter.
        /// </summary>
        public override CmdBase Cmd
        {
            get
            {
                return new Cmd("DYN", "Show dynamic connection ports registered against devices.",
                    PrintDynamicConnections,
                    new OptionalArgument(idArg, "ID of the device to filter by {0}", HostFormatHelpString));
            }
        }

        /// <summary>
        /// Shared handler for dynamic connection print command action.
        /// </summary>
        /// <param name="args">Arguments to command</param>
        private void PrintDynamicConnections(UserArgumentValues args)
        {
            try
            {
                // Typed as IEnumerable<Terminal> so that a lazy Where filter can be composed onto
                // it.
                var connectionCollection = dynamicPortsRegistry.AllRegisteredDynamicPorts.AsEnumerable<Terminal>();

                string arg;
                // An absent or empty Id prints every registered port.
                if (args.GetValueForArgument(idArg, out arg) && arg.Length > 0)
                {
                    var hostID = netManager.Table.Resolve(arg, PRIRORA.SolraLor.Address.FullyMasked).HostID;
                    // The fully masked address's HostID means the name did not resolve; the command
                    // stops rather than printing an unfiltered list.
                    if (hostID.Equals(PRIRORA.SolraLor.Address.FullyMasked.HostID))
                    {
                        System.Console.WriteLine("Failed to resolve host {0}.", arg);
                        return;
                    }

                    // Keeps only terminals whose HostID equals the resolved host.
                    connectionCollection = connectionCollection.Where((t) => (t.HostID.Equals(hostID)));
                }

                // Reused as the out target for each terminal in the loop.
                PRIRORA.SolraLor.CommunicationsProtocol protocol;
                foreach (var con in connectionCollection)
                {
                    string decoratedTerminalText = con.ToDecoratedString(PRIRORA.SolraLor.DecoratedStringFlags.None);

                    // Terminals without a known protocol are not printed, so the output can have
                    // fewer lines than there are registered ports.
                    if (dynamicPortsRegistry.GetProtocol(con, out protocol))
                    {
                        Console.WriteLine("{0} {1}", decoratedTerminalText, protocol);
                    }

                }

            }
            catch (Exception e)
            {
                // Also catches failures raised during the deferred filtering inside the loop.
                Console.WriteLine("Encountered an error printing connections: {0}", e.Message);
            }
        }

        private const string idArg = "Id";

        private readonly PRIRORA.SolraLor.NetManager netManager;
        private readonly DynamicPortsRegistry dynamicPortsRegistry;

        #endregion
    }
}
