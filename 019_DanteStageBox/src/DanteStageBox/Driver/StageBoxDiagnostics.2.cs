/*
 * Builds the STAGEbox command level and fills it from imported command components. Once
 * composition satisfies the imports, HandleImportsSatisfied runs the base handling and then has
 * each component add itself to the level. BuildCmd returns that same level object, so its commands
 * are present only after the imports have been handled.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.TempestDante.IODevice.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;

namespace DanteStageBox.Driver
{
    [Export( typeof( IDeviceCommand ) )]
    internal sealed class StageBoxDiagnostics
        : InitComponentImporter<PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand>
        , IDeviceCommand
    {
        public StageBoxDiagnostics() { }

        private readonly CmdLevel commandLevel = new CmdLevel( "STAGEbox", "PRIRORA Network IO Stage Box commands." );

        /* IDeviceCommand. */

        public CmdBase BuildCmd()
        {
            return this.commandLevel;
        }

        /* OVERRIDE. */

        protected override void HandleImportsSatisfied()
        {
            // The base call runs first so that Components is populated before it is enumerated.
            base.HandleImportsSatisfied();
            foreach ( var command in this.Components )
            {
                command.AddToLevel( this.commandLevel );
            }
        }
    }
}
