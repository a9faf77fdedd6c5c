/*
 * Builds a "Domains" sub-level that holds the eleven domain-handler commands and exports it
 * through MEF as an ICommand. The host can then attach that sub-level beneath one of its own
 * levels by calling AddToLevel.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using System.ComponentModel.Composition;

namespace DanteDotNet.Diagnostics
{
    [Export(typeof(ICommand))]
    internal sealed class DomainsCommands : ICommand
    {
        private readonly CmdLevel domainsLevel;

        public DomainsCommands()
        {
            // Each command object is used only to read its Cmd; the Cmd delegates keep those
            // objects alive for as long as the level exists.
            this.domainsLevel = new CmdLevel("Domains", "Domains commands");
            this.domainsLevel.AddCmd(new DisconnectCommand().Cmd);
            this.domainsLevel.AddCmd(new DomainDataCommand().Cmd);
            this.domainsLevel.AddCmd(new GetAddressCommand().Cmd);
            this.domainsLevel.AddCmd(new GetCurrentDomainInfoCommand().Cmd);
            this.domainsLevel.AddCmd(new InitiateConnectionCommand().Cmd);
            this.domainsLevel.AddCmd(new QueryWritePermissionCommand().Cmd);
            this.domainsLevel.AddCmd(new SetCurrentDomainCommand().Cmd);
            this.domainsLevel.AddCmd(new SetManualDdmCommand().Cmd);
            this.domainsLevel.AddCmd(new StartDiscoveryCommand().Cmd);
            this.domainsLevel.AddCmd(new StateCommand().Cmd);
            this.domainsLevel.AddCmd(new StopDiscoveryCommand().Cmd);
        }

        /// <summary>
        /// Every call adds the same level, built once in the constructor, rather than a fresh copy.
        /// </summary>
        public void AddToLevel(CmdLevel level) => level.AddCmd(domainsLevel);
    }
}
