/*
 * Registers commands at bootstrap. Once composition has satisfied its imports, it walks every
 * imported Command and adds its Cmd under the shared SOLRALOR level that it gets from
 * CmdLevelProvider.
 */
using System.ComponentModel.Composition;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class CommandRegistrar
        : InitComponentImporter<Command>, IServerBootstrapComponent
    {
        private CmdLevelProvider cmdLevelProvider;

        [Import]
        private CmdLevelProvider CmdLevelProvider
        {
            get { return cmdLevelProvider; }
            set { cmdLevelProvider = value; }
        }

        protected override void HandleImportsSatisfied()
        {
            // The base handling runs before Components is read, so whatever the base class does on
            // import completion finishes before registration.
            base.HandleImportsSatisfied();

            // The provider's static constructor has already added this level to the interpreter,
            // so commands added here become reachable beneath SOLRALOR.
            var cmdLevel = CmdLevelProvider.CmdLevel;
            foreach (var command in Components)
                cmdLevel.AddCmd(command.Cmd);
        }
    }
}
