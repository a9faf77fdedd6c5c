/*
 * Contract that each imported diagnostics module implements to contribute one command.
 */
namespace TempestDante.Diagnostics
{
  internal interface IDiagnosticsModule
  {
    PRIRORA.CmdInterp.CmdBase CreateCmd();
  }
}
