/*
 * Groups the dynamic and static connection listing commands under one command level named
 * CONNections, so the interpreter reaches both through it. The constructor builds each sub-command
 * from the shared net manager, ports registry and terminals printer and adds its Cmd to the level.
 * The Cmd property hands back the level itself.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    internal class ConnectionsCommandLevel
    {
        public const string AddressDescription = "(dot-separated, numerical address OR domain name)";
        public const string HostDescription = "(numerical Host ID OR a name string)";

        private readonly CmdLevel cmdLevel = new CmdLevel(
            "CONNections",
            "Commands that interrogate connections on the network.");

        internal ConnectionsCommandLevel(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry, TerminalsPrinter terminalsPrinter)
        {
            var dynamicConnections = new DynamicConnectionsCommand(netManager, dynamicPortsRegistry, terminalsPrinter);
            cmdLevel.AddCmd(dynamicConnections.Cmd);

            var staticConnections = new StaticConnectionsCommand(netManager);
            cmdLevel.AddCmd(staticConnections.Cmd);
        }

        public CmdBase Cmd
        {
            get { return cmdLevel; }
        }
    }
}
