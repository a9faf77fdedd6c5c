using PRIRORA.CmdInterp;

namespace TempestDante.Diagnostics
{
    /// <summary>
    /// A module in the composition system that introduces diagnostic commands.
    /// </summary>
    interface IDiagnosticCommandSource
    {
        /// <summary>
        /// Generate diagnostic commands.
        /// </summary>
        /// <returns>Diagnostic commands.</returns>
        CmdBase CreateCommand();
    }
}
