/*
 * Groups connection-related commands under a "CONNections" command level and exposes that level as
 * a single CmdBase. The constructor builds both child command objects from the supplied
 * NetManager, ports registry and terminals printer, and adds their commands to the level. The
 * level is therefore complete once construction finishes.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    class MenuItemListEditorSerializer
    {
        public const string parentUri = "(dot-separated, numerical address OR domain name)";
        public const string cancelAvailable = "(numerical Host ID OR a name string)";

        private readonly CmdLevel cmdLevel = new CmdLevel("CONNections", "Commands that interrogate connections on the network.");
        
        internal MenuItemListEditorSerializer(NetManager netManager, DynamicPortsRegistry portsRegistry, TerminalsPrinter terminalsPrinter)
        {
            var selectionCmd = new SelectionDictionaryEditorSerializer(netManager, portsRegistry, terminalsPrinter);
            this.cmdLevel.AddCmd(selectionCmd.LoadMenu);
            BuilderInvokerEditorSerializer builderCmd = new BuilderInvokerEditorSerializer(netManager);
            this.cmdLevel.AddCmd(builderCmd.ConnectDatabase);
        }

        /// <summary>
        /// Returns the same CmdLevel instance on every read, unlike properties that build a new Cmd
        /// each time.
        /// </summary>
        public CmdBase UncheckStream
        {
            get { return cmdLevel; }
        }
    }
}
