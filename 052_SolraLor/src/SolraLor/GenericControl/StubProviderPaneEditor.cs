/*
 * Shared, MEF-exported bootstrap component that collects every imported ICommand and registers
 * their commands under a GenericControl level. The level is built once per instance.
 * HandleImportsSatisfied attaches it to the SolraLor command level and then adds each component's
 * Cmd.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace SolraLor.GenericControl
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class StubProviderPaneEditor : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        private readonly CmdLevel _genericLevel = new CmdLevel("GenericControl",
            "Commands related to SolraLor.GenericControl.");

        private StubProviderPaneEditor()
        {
            TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            // The level is attached under SolraLor before its commands are added, after the base has
            // filled Components.
            Init.SolraLorCmdLevel.AddCmd(_genericLevel);

            // Each component's Cmd is read here. For a type whose Cmd comes from
            // AssistantPaneEditor's explicit implementation, this read throws
            // NotSupportedException.
            foreach (ICommand command in Components)
            {
                _genericLevel.AddCmd(command.Cmd);
            }
        }
    }
}
