/*
 * Shared MEF bootstrap component that collects every exported `ICommand`. Once its imports are
 * satisfied, it registers each command's `Cmd` with the command level supplied by the imported
 * `CmdLevelProvider`.
 */
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{
    [System.ComponentModel.Composition.Export(typeof(IServerBootstrapComponent))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    internal sealed class GenericControlCommandImporter : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
		#region  Constructors

		public GenericControlCommandImporter()
        {
            TraceConstruction();
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
		
		#endregion

        #region  Imports

        [System.ComponentModel.Composition.Import]
        private CmdLevelProvider CmdLevelProvider { get; set; }

        #endregion

        protected override void HandleImportsSatisfied()
        {
            // The base handling runs before the commands are registered.
            base.HandleImportsSatisfied();

            var cmdLevel = CmdLevelProvider.CmdLevel;

            // `Cmd` is read once per command. For example, `SymbolTypeBuilderType` builds a fresh
            // `Cmd` object on each read, so exactly one is registered.
            foreach (var command in Components)
                cmdLevel.AddCmd(command.Cmd);
        }
    }    
}
