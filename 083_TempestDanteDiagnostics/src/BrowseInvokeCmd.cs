/*
 * Wraps a single service discovery browse request on the shared ServiceDiscoveryManager as a
 * diagnostics command.
 */
using PRIRORA.CmdInterp;
using PRIRORA.TempestDante;

namespace TempestDante.Diagnostics
{
  internal class BrowseInvokeCmd
  {
    internal CmdBase CreateCmd()
    {
      return new Cmd("INVoke", "Request a Service Discovery Browse", Run);
    }

    void Run()
    {
      ServiceDiscoveryManager.Instance.BrowseInvoke();
    }
  }
}
