/*
 * Lists dynamic connection ports from DynamicPortsRegistry, optionally limited to the terminals of
 * one device. Because it is exported as a ConnectionsCommand, ConnectionsCommand.CommandLevel
 * imports it and adds it under the CONNections level. Execute resolves the device text through the
 * NetManager table, filters the registered terminals by HostID and passes the sequence to
 * TerminalsPrinter.
 */
using System.ComponentModel.Composition;
using System.Linq;


using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Connections;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor;

namespace SolraLor
{
    [Export(typeof(ConnectionsCommand))]
    sealed class DynamicConnectionsCommand : ConnectionsCommand
    {
        private const string IdArg = "Id";

        readonly NetManager netManager = null;
        readonly DynamicPortsRegistry dynamicPorts = null;
        readonly TerminalsPrinter terminalsPrinter = null;

        [ImportingConstructor]
        private DynamicConnectionsCommand(NetManager netManager, DynamicPortsRegistry dynamicPorts, TerminalsPrinter terminalsPrinter)
        {
            this.netManager = netManager;
            this.dynamicPorts = dynamicPorts;
            this.terminalsPrinter = terminalsPrinter;
        }

        public override CmdBase Cmd
        {
            get { return new Cmd("DYN", "Show dynamic connection ports registered against devices.",
                Execute, new OptionalArgument(IdArg, "ID of the device to filter by {0}", HostFormatHelpString)); }
        }

        private void Execute(UserArgumentValues args)
        {
            try
            {
                System.Collections.Generic.IEnumerable<Terminal> terminals = dynamicPorts.AllRegisteredDynamicPorts.AsEnumerable();
                string fromHost;
                // An empty Id counts as no Id, so every registered terminal is printed.
                if (args.GetValueForArgument(IdArg, out fromHost) && fromHost.Length > 0)
                {
                    HostID hostId = this.netManager.Table.CopyDomainAndClonePane(fromHost, Address.FullyMasked).HostID;
                    // A HostID.Default from the lookup means the text did not resolve, so the
                    // command stops after reporting it.
                    if (hostId.Equals(HostID.Default))
                    {
                        System.Console.WriteLine("Failed to resolve host {0}.", fromHost);
                        return;
                    }

                    // The filter is lazy: it runs when TerminalsPrinter enumerates, which is still
                    // inside the try block.
                    terminals = terminals.Where(terminal => terminal.HostID.Equals(hostId));
                }

                terminalsPrinter.Print(terminals);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("Encountered an error printing connections: {0}", e.Message);
            }
        }
    }
}
