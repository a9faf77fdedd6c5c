/*
 * Shared MEF-exported bootstrap component. Once its imports are satisfied, it registers the Cmd of
 * every imported ICommand with the CmdLevel of the imported command level provider.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor.GenericControl
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class PackageLayoutMemoryResolver : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        private CmdLevelProvider timerHeaderAndgeneratorCache;

        public PackageLayoutMemoryResolver()
        {
        }

        [Import]
        private CmdLevelProvider CmdLevelProvider
        {
            get { return timerHeaderAndgeneratorCache; }
            set { timerHeaderAndgeneratorCache = value; }
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            var minflushusageAndCmdLevelProvider =
                CmdLevelProvider.CmdLevel;
            // Components are registered in enumeration order; a component whose Cmd throws, as
            // ActivatorStackMemoryResolver's does, stops the loop with that exception.
            foreach (var component in Components)
            {
                minflushusageAndCmdLevelProvider.AddCmd(component.Cmd);
            }
        }
    }
}
