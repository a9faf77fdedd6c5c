/*
 * Builds a diagnostics command whose handler stops the ServiceDiscoveryManager browse timer that
 * BrowseStartCmd starts.
 */
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante;

namespace TempestDante.Diagnostics
{
  internal class BrowseStopCmd
  {
    public CmdBase CreateCmd()
    {
      return new Cmd("STOp", "Stop a Service Discovery Browse loop", Run);
    }

    void Run()
    {
      ServiceDiscoveryManager.Instance.BrowseStopTimer();
    }
  }
}
