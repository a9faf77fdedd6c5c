/*
 * Groups two network-query commands under a "CONNections" command level. The constructor builds a
 * StreamFactory and a ServerType from the managers it is given and adds each one's command to the
 * level. PrintEditor exposes the level, so the interpreter reaches both as sub-commands.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics;

namespace PRIRORA.SolraLor
{
    internal class ConfigLayout
    {
        private readonly CmdLevel cmdLevel = new CmdLevel("CONNections", "Commands that interrogate connections on the network.");

        public const string parentTimer = "(dot-separated, numerical address OR domain name)";
        public const string categoryMap = "(numerical Host ID OR a name string)";

        internal ConfigLayout(NetManager netManager, DynamicPortsRegistry dynamicPortsRegistry, SolraLor.Diagnostics.Connections.TerminalsPrinter terminalsPrinter)
        {
            var streamFactory = new StreamFactory(netManager, dynamicPortsRegistry, terminalsPrinter);
            this.cmdLevel.AddCmd(streamFactory.SearchResource);

            var serverType = new ServerType(netManager);
            this.cmdLevel.AddCmd(serverType.ReplacePane);
        }

        public CmdBase PrintEditor
        {
            get => cmdLevel;
        }
    }
}
