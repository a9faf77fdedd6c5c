/*
 * Builds the CONNections command level and fills it with two subcommands. One lists dynamic ports
 * from the registry it is given. The other lists static connections from the network table.
 * Callers reach the finished level through Level.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    /// <summary>
    /// Command level holding the commands that list or find connections matching certain criteria
    /// </summary>
    class ConnectionsCmdLevel
    {
        internal ConnectionsCmdLevel(NetManager s, DynamicPortsRegistry registry, TerminalsPrinter terminalsPrinter)
        {
            // Both subcommands share the same NetManager, so they resolve host names against one
            // table.
            DynPortsCmd dynPortsCmd = new DynPortsCmd(s, registry, terminalsPrinter);
            connectionsLevel.AddCmd(dynPortsCmd.Command);
            StaticsCmd staticsCmd = new StaticsCmd(s);
            connectionsLevel.AddCmd(staticsCmd.Command);
        }

        /// <summary>
        /// wraps connectionsLevel
        /// </summary>
        public CmdBase Level => connectionsLevel;

        /// <summary>
        /// Text that argument help strings can substitute for a '{0}' placeholder.
        /// </summary>
        public const string AddressFormat = "(dot-separated, numerical address OR domain name)";

        public const string HostIdFormat = "(numerical Host ID OR a name string)";


        private readonly CmdLevel connectionsLevel =
            new CmdLevel("CONNections", "Commands that interrogate connections on the network.");
    }
}
