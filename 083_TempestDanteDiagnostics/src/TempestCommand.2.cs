/*
 * Exposes a Tempest command level to the host. Once MEF satisfies the imports, each imported
 * diagnostics module adds its command to the level, followed by the service discovery sub-level.
 * AddToLevel then attaches the whole level beneath a parent level.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.TempestDante.Diagnostics.ServiceDiscovery;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace TempestDante.Diagnostics
{
  /// <summary>
  /// The Shared creation policy gives one instance per container, so cmdLevel is built and filled
  /// only once.
  /// </summary>
  [ Export( typeof( ICommand ) ) ]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class TempestCommand : InitComponentImporter< IDiagnosticsModule >, ICommand
  {
    private readonly CmdLevel cmdLevel = new CmdLevel( "Tempest", "Tempest-based Dante diagnostics." );

    public CmdLevel Level
    {
      get
      {
      PriroraAssert.Assert( cmdLevel != null );

      return cmdLevel;
      }
    }

    [ SuppressMessage( "ReSharper", "UnusedVariable" ) ]
    protected override void HandleImportsSatisfied()
    {
      base.HandleImportsSatisfied();

      foreach ( var part in Components )
        cmdLevel.AddCmd( part.CreateCmd() );

      cmdLevel.AddCmd( new ServiceDiscoveryCommandLevel().CmdLevel );
    }

    void ICommand.AddToLevel( CmdLevel parentLevel )
    {
      parentLevel.AddCmd( this.cmdLevel );
    }
  }
}
