/*
 * Adds the diagnostic commands to the command interpreter. As a shared bootstrap part, it takes
 * the imported Command components and, in HandleImportsSatisfied, places each one's Cmd under the
 * root command level from the injected CmdLevelProvider. The base handling runs before Components
 * is enumerated.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.SolraLor.Diagnostics
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class CommandsBootstrapper : InitComponentImporter<Command>, IServerBootstrapComponent
    {
        [Import]
        private CmdLevelProvider CmdLevelProvider { get; set; }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        CommandsBootstrapper()
        {
            TraceConstruction();
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            CmdLevel root = CmdLevelProvider.CmdLevel;
            foreach (var cmd in Components)
            {
                root.AddCmd (cmd.Cmd);
            }
        }
    }
}
