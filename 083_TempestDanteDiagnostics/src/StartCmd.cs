/*
 * Creates the STArt command, whose Execute calls BrowseStartTimer on the shared
 * ServiceDiscoveryManager instance. STOp in StopCmd calls the matching stop method.
 */
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante;

namespace TempestDante.Diagnostics
{
    class StartCmd
    {
        internal CmdBase CreateCmd()
        {
            return new Cmd
                (
                     "STArt",
                     "Start a Service Discovery Browse loop",
                     Execute
                );
        }

        private void Execute()
        {
            ServiceDiscoveryManager.Instance.BrowseStartTimer();
        }
    }
}
