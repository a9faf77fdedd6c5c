using System;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Connections;
using PRIRORA.SolraLor.Diagnostics.Connections;

namespace SolraLor
{
    /// <summary>
    /// IonNet Command manager.
    /// </summary>
    internal class IoCommandModule
    {
        /// <summary>
        /// Shared help text inserted into the argument descriptions of the domain and connection
        /// commands.
        /// </summary>
        public const String drcArgNameAddressStringRomain = "(dot-separated, numerical address OR domain name)";
        public const String argNameHostLabelString = "(numerical Host ID OR a name string)";
        private readonly CmdLevel ioLevel =
            new CmdLevel("CONNections", "Commands that interrogate connections on the network.");

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="netManager">The network manager.</param>
        /// <param name="drpRegistry">Registry of dynamic ports.</param>
        /// <param name="terminalsPrinter">Terminals rinter.</param>
        internal IoCommandModule(NetManager netManager, DynamicPortsRegistry drpRegistry, TerminalsPrinter terminalsPrinter)
        {
            // Both sub-commands are registered once at construction, so the level's contents are
            // fixed for the module's lifetime.
            DrpCommandModule drpCommandModule = new DrpCommandModule(netManager, drpRegistry, terminalsPrinter);
            ioLevel.AddCmd(drpCommandModule.DrpCmd);

            ScCommandModule scCommandModule = new ScCommandModule(netManager);
            ioLevel.AddCmd(scCommandModule.ScCmd);
        }

        /// <summary>
        /// A command level to hold IO commands.
        /// </summary>
        public CmdBase IoLevel { get { return ioLevel; } }
    }
}
