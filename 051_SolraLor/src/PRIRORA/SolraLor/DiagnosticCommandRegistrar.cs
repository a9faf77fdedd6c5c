/*
 * A shared MEF bootstrap component that runs once its imports are satisfied and adds the Cmd of
 * every imported Command to the level obtained from CmdLevelProvider.
 */
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.UtilsLib.Composition;

namespace PRIRORA.SolraLor
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DiagnosticCommandRegistrar : InitComponentImporter<Command>, IServerBootstrapComponent
    {
        [Import]
        private CmdLevelProvider CmdLevelProvider { get; set; }

        protected override void HandleImportsSatisfied()
        {
            // The base handling runs before Components is enumerated below.
            base.HandleImportsSatisfied();
            
            var level = CmdLevelProvider.CmdLevel;

            foreach (var c in Components)
            {
                // Each call reads the component's Cmd property, which for commands such as
                // GroupCommand builds a new Cmd object.
                level.AddCmd(c.Cmd);
            }
        }
    }
}
