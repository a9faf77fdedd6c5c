/*
 * Builds a GenericControl command level under the SolraLor command level from every imported
 * ICommand once composition has satisfied the imports. The part is a shared bootstrap export, and
 * its constructor only traces construction.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Diagnostics.Init;
using PRIRORA.UtilsLib.Platform.Composition;

namespace SolraLor.GenericControl
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class GenericControlCommandLevel
        : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        private readonly CmdLevel commandLevel = new CmdLevel("GenericControl", "Commands related to SolraLor.GenericControl.");

        private GenericControlCommandLevel()
        {
            TraceConstruction();
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Not intended to raise an event.")]
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            // The level is added to the SolraLor level before its commands are added, once all
            // imports are satisfied.
            SolraLorCmdLevel.AddCmd(commandLevel);

            // Commands are added in the order the importer lists them; with no imports the level
            // is still attached, but it stays empty.
            foreach (ICommand cmd in Components)
            {
                commandLevel.AddCmd(cmd.Cmd);
            }
        }
    }
}
