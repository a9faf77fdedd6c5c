/*
 * Registers the GenericControl diagnostic commands at server bootstrap. It is exported as a shared
 * IServerBootstrapComponent and imports every ICommand component. Once imports are satisfied, it
 * adds a "GenericControl" level to the SolraLor command tree and places each imported command's
 * Cmd under that level.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics.Init;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;

namespace SolraLor.GenericControl
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class GenericControlCommandRegistrar : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        private readonly CmdLevel commandLevel =
            new CmdLevel("GenericControl", "Commands related to SolraLor.GenericControl.");
        private GenericControlCommandRegistrar()
        {
            TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        /// <summary>
        /// Runs the base handling first, so Components is filled before it is enumerated.
        /// </summary>
        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            // The level is attached to the SolraLor command tree before being filled, so every
            // imported command sits under "GenericControl".
            SolraLorCmdLevel.AddCmd(commandLevel);
            foreach (ICommand command in Components)
            {
                // A command that keeps CommandBase's implementation of Cmd throws
                // NotSupportedException here and stops the loop.
                commandLevel.AddCmd(command.Cmd);
            }
        }
    }
}
