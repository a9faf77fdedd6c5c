/*
 * Registers a GenericControl command level at startup. It is exported through MEF as a shared
 * bootstrap component and imports ICommand components. Once imports are satisfied, it hangs its
 * level under the SolraLor level and adds each imported command's Cmd to it.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor.GenericControl
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class GenericControlCommands : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        /// <summary>
        /// Every imported command is added to this one level.
        /// </summary>
        private readonly CmdLevel cmdLevel =
             new CmdLevel("GenericControl",
                "Commands related to SolraLor.GenericControl.");

        private GenericControlCommands()
        {
            TraceConstruction();
        }


        #region Overrides of InitComponentImporter<ICommand>

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }


        /// <summary>
        /// Registers the level under the SolraLor level, then adds one command per imported component,
        /// so each import must give a usable Cmd.
        /// </summary>
        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            PRIRORA.SolraLor.Diagnostics.Init.SolraLorCmdLevel.AddCmd(cmdLevel);
            // An import derived from CommandBase without its own ICommand.Cmd throws here, which
            // stops registration of the remaining commands.
            foreach (var commander in Components)
            {
                cmdLevel.AddCmd(commander.Cmd);
            }
        }
        #endregion
    }
}
