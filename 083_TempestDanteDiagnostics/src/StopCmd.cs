/*
 * Creates the STOp command, whose Execute calls BrowseStopTimer on the shared
 * ServiceDiscoveryManager instance, pairing with BrowseStartTimer in STArt. The empty constructor
 * sets no state.
 */
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante;

namespace TempestDante.Diagnostics
{
    class StopCmd
    {
        public StopCmd()
        {
            
        }

        public CmdBase CreateCmd()
        {
            return new Cmd
                (
                     "STOp",
                     "Stop a Service Discovery Browse loop",
                     Execute
                );
        }

        void Execute()
        {
            ServiceDiscoveryManager.Instance.BrowseStopTimer();
        }
    }
}
