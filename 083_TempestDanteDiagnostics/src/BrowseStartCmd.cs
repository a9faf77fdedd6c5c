/*
 * Builds a diagnostics command whose handler starts the shared ServiceDiscoveryManager's timed
 * browse loop.
 */
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante;

namespace TempestDante.Diagnostics
{
  internal class BrowseStartCmd
  {
    internal CmdBase CreateCmd()
    {
      return new Cmd("STArt", "Start a Service Discovery Browse loop", Run);
    }

    void Run()
    {
      ServiceDiscoveryManager.Instance.BrowseStartTimer();
    }
  }
}
