/*
 * Builds a CONNections command level and fills it with commands from two helper objects. A
 * DirectoryTableDirectoryManager, given the net manager, ports registry and terminals printer,
 * supplies DisconnectEditor, and an ImageProviderDirectoryManager, given only the net manager,
 * supplies ShowSymbol. Callers reach the finished level through SortStore.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Labelling;

using Diagnostics = PRIRORA.SolraLor.Diagnostics;

namespace SolraLor
{
    /// Command tree node level class for Connections commands.
    internal class ClientHelperDirectoryManager
    {
        public const string captionID = "(dot-separated, numerical address OR domain name)";
        public const string firstAddress = "(numerical Host ID OR a name string)";

        /// <summary>
        /// Created once per instance and returned by SortStore, so every command added in the
        /// constructor appears under this one level.
        /// </summary>
        private readonly CmdLevel connectionsLevel = new CmdLevel(
            name: "CONNections",
            description: "Commands that interrogate connections on the network.");

        internal ClientHelperDirectoryManager(
            NetManager mgr,
            DynamicPortsRegistry portsReg,
            Diagnostics.Connections.TerminalsPrinter printer)
        {
            // Instantiate and add individual commands.
            DirectoryTableDirectoryManager ntcm = new DirectoryTableDirectoryManager(mgr, portsReg, printer);
            connectionsLevel.AddCmd(ntcm.DisconnectEditor);

            ImageProviderDirectoryManager cpm = new ImageProviderDirectoryManager(mgr);
            connectionsLevel.AddCmd(cpm.ShowSymbol);
        } // ctor

        /// The command interpreter node the level represents.
        public CmdBase SortStore { get { return connectionsLevel; } }
    } // ClientHelperDirectoryManager
} // SolraLor
