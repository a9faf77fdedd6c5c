/*
 * Groups the connection commands under one CONNections command level. The constructor builds the
 * dynamic-port handler and the static-connection handler from the network, port registry and
 * printer it receives, then adds each handler's command to the level. AttachDialog exposes that
 * single level object.
 */
using PRIRORA.SolraLor;
using CmdInterp = PRIRORA.CmdInterp;
using Connections = PRIRORA.SolraLor.Connections;
using Diagnostics = PRIRORA.SolraLor.Diagnostics;

namespace SolraLor
{
    // Commands that query connection information and network topology.
    internal class FormServiceConditionSet
    {
        //
        // Argument remarks and names (localized for convenience):
        //
        public const string wrapperLength = "(dot-separated, numerical address OR domain name)";
        public const string wrapperAvailable = "(numerical Host ID OR a name string)";


        /// <summary>
        /// The level is created once per instance, so every read of AttachDialog returns the same
        /// level with both commands already added.
        /// </summary>
        private readonly CmdInterp.CmdLevel level = new CmdInterp.CmdLevel(
            "CONNections",
            "Commands that interrogate connections on the network.");


        internal FormServiceConditionSet(NetManager net, Connections.DynamicPortsRegistry portsRegistry,
                                      Diagnostics.Connections.TerminalsPrinter terminalsPrinter)
        {
            var connectionsHandler = new TextFileSettingsConditionSet(net, portsRegistry, terminalsPrinter);
            level.AddCmd(connectionsHandler.OpenIcon);

            var nodeHandler = new BookmarkStackConditionSet(net);
            level.AddCmd(nodeHandler.ResolveSymbol);
        }

        public CmdInterp.CmdBase AttachDialog
        {
            get { return level; }
        }
    }
}
