/*
 * Builds one Routing command level that holds the routing subcommands, and exports it through MEF
 * as an ICommand so a composition container can discover it and attach it to a parent. The
 * constructor creates the level and adds each subcommand's Cmd once. AddToLevel then nests that
 * finished level inside whatever container it is given, so the subcommands appear under the
 * Routing name rather than beside it.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Registers the routing commands.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class DanteRoutingCommands : ICommand
    {
        /// <summary>
        /// Built once in the constructor and reused, so every AddToLevel call hands over this same
        /// level object.
        /// </summary>
        private readonly CmdLevel cmdLevel;

        public DanteRoutingCommands()
        {
            cmdLevel = new CmdLevel("Routing", "Routing commands");

            cmdLevel.AddCmd(new RoutingCloseCommand().Cmd);
            cmdLevel.AddCmd(new RoutingConfigSwitchVlanCommand().Cmd);
            cmdLevel.AddCmd(new RoutingDevicesCommand().Cmd);
            cmdLevel.AddCmd(new RoutingSystemResetCommand().Cmd);
            cmdLevel.AddCmd(new RoutingOpenLocalCommand().Cmd);
            cmdLevel.AddCmd(new RoutingOpenRemoteCommand().Cmd);
            cmdLevel.AddCmd(new RoutingPingCommand().Cmd);
            cmdLevel.AddCmd(new RoutingRenameCommand().Cmd);
            cmdLevel.AddCmd(new RoutingRequestsCommand().Cmd);
            cmdLevel.AddCmd(new RoutingSetSampleRateCommand().Cmd);
            cmdLevel.AddCmd(new RoutingSetClockingStatusPreferredMasterCommand().Cmd);
            cmdLevel.AddCmd(new RoutingSetClockingStatusSyncExternalCommand().Cmd);
            cmdLevel.AddCmd(new RoutingSubscribeCommand().Cmd);
            cmdLevel.AddCmd(new RoutingRangeSubscribeCommand().Cmd);
            cmdLevel.AddCmd(new RoutingStatsCommand().Cmd);
            cmdLevel.AddCmd(new RoutingSetVerboseFilterCommand().Cmd);
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// ICommand reference, such as the one MEF supplies.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel container)
        {
            container.AddCmd(cmdLevel);
        }
    }
}
