/*
 * Groups the ConMon diagnostic commands under a "Conmon" level and exports it through MEF as an
 * ICommand. A host composing ICommand parts can then attach the whole group under its root level.
 */
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    [Export(typeof(ICommand))]
    internal class DanteConMonCommands : ICommand
    {
        readonly CmdLevel cmdLevel;
        /// <summary>
        /// Builds the level once per instance. The order of the AddCmd calls is the order in which
        /// the subcommands are registered.
        /// </summary>
        DanteConMonCommands()
        {
            cmdLevel = new CmdLevel("Conmon", "ConMon commands");

            cmdLevel.AddCmd(new ConMonStateCommand().Cmd);
            cmdLevel.AddCmd(new ConMonDiagSummaryThreadCommand().Cmd);
            cmdLevel.AddCmd(new ConMonManagerCommand().Cmd);
            cmdLevel.AddCmd(new PrintDirectionsCommand().Cmd);
            cmdLevel.AddCmd(new PrintChannelsCommand().Cmd);
            cmdLevel.AddCmd(new ConMonProfilerCommand().Cmd);
            cmdLevel.AddCmd(new ConMonTraceCommand().Cmd);
            cmdLevel.AddCmd(new RxMonitoringCommandLevel().Cmd);
            cmdLevel.AddCmd(new SendCommandLevel().Cmd);
            cmdLevel.AddCmd(new SubscriptionsCommandLevel().Cmd);
        }

        /// <summary>
        /// Adds the prebuilt level as a child of the given root rather than adding the subcommands
        /// one by one.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel rootLevel)
        {
            rootLevel.AddCmd(cmdLevel);
        }
    }
}
