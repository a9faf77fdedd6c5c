/*
 * Builds an RXMONitoring command level once in the constructor and adds the commands of
 * PartitionService and TextFileConverter to it. Cmd returns that same level object, so the whole
 * group is registered as a single command.
 */
using PRIRORA.CmdInterp;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Class holding commands to configure reception of monitoring messages.
    /// </summary>
    internal class ConMonRxMonitoringSettings : ConMonCommand
    {
        private readonly CmdLevel commandLevel;

        internal ConMonRxMonitoringSettings()
        {
            commandLevel = new CmdLevel("RXMONitoring", "Commands that configure the reception of monitoring messages.");
            commandLevel.AddCmd(new PartitionService().Cmd);
            commandLevel.AddCmd(new TextFileConverter().Cmd);
        }

        public override CmdBase Cmd => commandLevel;
    }
}
