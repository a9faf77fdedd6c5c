/*
 * Lists the TempestDante environments found by MEF as a table under the ENVironments diagnostics
 * command. The container passes every exported environment to the constructor. A shared static
 * tabulator then renders one row per environment, with check-mark columns for its feature flags.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.TempestDante;

namespace TempestDante.Diagnostics
{
  [ Export( typeof( IDiagnosticsModule ) ) ]
  internal sealed class EnvironmentsModule : IDiagnosticsModule
  {
    private readonly TempestDanteEnvironment[] environments;

    [ ImportingConstructor ]
    private EnvironmentsModule( [ ImportMany ] IEnumerable< TempestDanteEnvironment > importedEnvironments )
    {
      // The imports are copied into an array once, at composition, so the list does not change
      // afterwards.
      environments = importedEnvironments.ToArray();
    }

    private static readonly Tabulator<TempestDanteEnvironment> tabulator = new Tabulator< TempestDanteEnvironment >
    (
      new ColumnDefinition<TempestDanteEnvironment>
      (
        "available",
        environment => 
          DanteAPI.ConMonClientExists.ToCheckMarkString()
      ),
      new ColumnDefinition<TempestDanteEnvironment>
      (
        "metering",
        environment => 
          environment.MeteringIsEnabled.ToCheckMarkString()
      ),
      new ColumnDefinition<TempestDanteEnvironment>
      (
        "serial",
        environment => 
          environment.SerialIsEnabled.ToCheckMarkString()
      ),
      new ColumnDefinition<TempestDanteEnvironment>
      (
        "vendor b'cast",
        environment => 
          environment.VendorBroadcastIsEnabled.ToCheckMarkString()
      )
    );

    CmdBase IDiagnosticsModule.CreateCmd()
    {
      return new Cmd
      (
        "ENVironments",
        "Displays information about any TempestDante environments.",
        ShowEnvironments
      );
    }

    private void ShowEnvironments()
    {
      // With nothing imported, a message is printed instead of an empty table.
      if ( environments.Length == 0 )
        System.Console.WriteLine( "No TempestDante environments." );
      else
      {
        System.Console.WriteLine();
        System.Console.WriteLine( tabulator.Tabulate( environments, false ) );
      }
    }
  }
}
