/*
 * Groups every stage box diagnostic command under one STAGEbox command level and offers that level
 * to the wider diagnostics tree. MEF fills commands, and OnImportsSatisfied then adds each one to
 * the level. AddToLevel attaches that same level object to a parent, so the commands show up
 * whichever of the two calls runs first.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.UtilsLib.Composition;


namespace DanteStageBox.Driver
{
    [System.ComponentModel.Composition.Export(typeof(PRIRORA.DanteDotNet.Diagnostics.ICommand))]
    sealed class StageBoxDiagnostics : EphemeralObject, IPartImportsSatisfiedNotification, PRIRORA.DanteDotNet.Diagnostics.ICommand
    {
        [ImportMany]
        IEnumerable<PRIRORA.DanteStageBox.Driver.Diagnostics.ICommand> commands;

        readonly CmdLevel level = new CmdLevel("STAGEbox", "Diagnostics for PRIRORA Dante Stage Boxes.");

        void PRIRORA.DanteDotNet.Diagnostics.ICommand.AddToLevel(CmdLevel parentLevel)
        {
            parentLevel.AddCmd(this.level);
        }

        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            foreach (var opt in commands)
            {
                opt.AddToLevel(level);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    commands = null;
                }
            }
            finally
            {
                // Placed in finally so base disposal runs even if the cleanup above throws.
                base.Dispose(disposing);
            }
        }
    }
}
