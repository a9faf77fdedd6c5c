/*
 * Creates the INVoke command, whose Execute asks the shared ServiceDiscoveryManager instance for a
 * single browse. The class holds no state of its own.
 */
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante;

namespace TempestDante.Diagnostics
{
    class InvokeCmd
    {
        internal CmdBase CreateCmd()
        {
            return new Cmd
                (
                     "INVoke",
                     "Request a Service Discovery Browse",
                     Execute
                );
        }

        private void Execute()
        {
            ServiceDiscoveryManager.Instance.BrowseInvoke();
        }
    }
}
