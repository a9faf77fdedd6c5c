using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.TempestDante;





namespace TempestDante.Diagnostics 
{
    /// <summary>
    /// Handles display of an environment of TempestDante Dante devices
    /// </summary>
    [Export(typeof(IDiagnosticCommandSource))]
    sealed class EnvironmentsDisplayCommand : IDiagnosticCommandSource
    {
        /// <summary>
        /// Define the columns of the table formatter through a static LINQ initializer.
        /// </summary>
        static readonly Tabulator<TempestDanteEnvironment> environmentsTable = new Tabulator<TempestDanteEnvironment>
        (
            new ColumnDefinition<TempestDanteEnvironment>("name", ns => ns.Name),
            new ColumnDefinition<TempestDanteEnvironment>("available", ns => ns.ClientIsAvailable.ToCheckMarkString()),
            new ColumnDefinition<TempestDanteEnvironment>("metering", ns => ns.MeteringIsEnabled.ToCheckMarkString()),
            new ColumnDefinition<TempestDanteEnvironment>("serial", ns => ns.SerialIsEnabled.ToCheckMarkString()),
            new ColumnDefinition<TempestDanteEnvironment>("vendor b'cast", ns => ns.VendorBroadcastIsEnabled.ToCheckMarkString())
       );




        /// <summary>
        /// TempestDante environments collection.
        /// </summary>
        readonly TempestDanteEnvironment[] environments;

        /// <summary>
        /// Constructor. Value copies collection imported. Not smart enough
        /// to handle collection changes.
        /// </summary>
        /// <param name="environments">Services collection.</param>
        [ImportingConstructor]
        EnvironmentsDisplayCommand([ImportMany] IEnumerable<TempestDanteEnvironment> environments) => this.environments = environments.ToArray();

        /// <summary>
        /// Make the info-display command and level.
        /// </summary>
        /// <returns>Info-display command and level.</returns>
        CmdBase IDiagnosticCommandSource.CreateCommand() => new Cmd("ENVironments", "Displays information about any TempestDante environments.", DisplayEnvironments);

        /// <summary>
        /// Handle display command: output the collection of available services.
        /// </summary>
        void DisplayEnvironments ()
        {
            // The environments array is a snapshot taken at composition time, so this count only
            // reflects environments imported then; later additions are never shown.
            if (environments.Length == 0) {
                System.Console.WriteLine("No TempestDante environments.");
                return;
            }
            
            // Blank line separates the table from the command echo in the shell output.
            System.Console.WriteLine();
            // Unbordered style keeps one row per environment; boolean states render as check marks
            // via the static column definitions.
            System.Console.WriteLine(environmentsTable.Tabulate(environments, false));
        }        
    }
}
