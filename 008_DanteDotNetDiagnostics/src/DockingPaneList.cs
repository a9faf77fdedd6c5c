/*
 * Gathers two receive-side command definitions into one "RXMONitoring" command level, built once
 * in the constructor; the Cmd property hands back that same level object on every call.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal class DockingPaneList : Command
    {
        private readonly CmdLevel rxMonitoringLevel;

        internal DockingPaneList()
            : base()
        {
            rxMonitoringLevel = new CmdLevel("RXMONitoring", "Commands that configure the reception of monitoring messages.");

            rxMonitoringLevel.AddCmd(new ToolbarEventArgs().Cmd);
            rxMonitoringLevel.AddCmd(new ActivityResolver().Cmd);
        }

        public override CmdBase Cmd
        {
            get
            {
                return rxMonitoringLevel;
            }
        }
    }
}
