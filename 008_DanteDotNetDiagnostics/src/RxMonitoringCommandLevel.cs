/*
 * Groups the start and stop receive-monitoring commands under one command level. Each command
 * object is created once in the constructor, and only its Cmd is kept.
 */
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    internal class RxMonitoringCommandLevel : PRIRORA.DanteDotNet.Diagnostics.ConMon.Command
    {
        readonly CmdLevel commandLevel;

        internal RxMonitoringCommandLevel()
        {
            commandLevel = new CmdLevel("RXMONitoring", "Commands that configure the reception of monitoring messages.");
            commandLevel.AddCmd(new StartRxMonitoringCommand().Cmd);
            commandLevel.AddCmd(new StopRxMonitoringCommand().Cmd);
        }

        public override CmdBase Cmd { get { return commandLevel; } }
    }
}
