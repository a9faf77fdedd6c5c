/*
 * Shared, exported server bootstrap component. Once its imports are satisfied, it adds the Cmd of
 * each imported diagnostics command to the command level from the imported CmdLevelProvider.
 */
using System.ComponentModel.Composition;
using PRIRORA.UtilsLib.Composition;
using PRIRORA.CmdInterp;
using Diagnostics = PRIRORA.SolraLor.GenericControl.Diagnostics;


namespace SolraLor.GenericControl
{
    [Export(typeof(IServerBootstrapComponent)), PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DriveTypeConditionInfo : InitComponentImporter<Diagnostics.ICommand>, IServerBootstrapComponent
    {
        [Import]
        private Diagnostics.CmdLevelProvider CmdLevelProvider { get; set; }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            // The level is fetched once and shared by every command added in the loop.
            CmdLevel cmdLevel = CmdLevelProvider.CmdLevel;
            foreach (Diagnostics.ICommand command in Components)
            {
                cmdLevel.AddCmd(command.Cmd);
            }
        }
    }
}
