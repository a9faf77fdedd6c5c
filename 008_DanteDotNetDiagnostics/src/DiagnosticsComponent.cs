/*
 * A bootstrap component exported for composition that builds a command level and registers it with
 * the Interp singleton as soon as it is constructed. Once the imports are satisfied, each imported
 * ICommand adds itself to that same level, so commands join a level that is already registered.
 */
using System.ComponentModel.Composition;
using DanteFacade.Routing;
using ICommand = PRIRORA.DanteDotNet.Diagnostics.ICommand;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Registers the Dante diagnostics command level and adds the imported commands to it.
    /// </summary>
    [Export(typeof (IServerBootstrapComponent))]
    internal sealed class DiagnosticsComponent :
        InitComponentImporter<ICommand>,
        IServerBootstrapComponent
    {
        /// <summary>
        /// This one level object is shared by the interpreter and all the imported commands.
        /// </summary>
        private readonly CmdLevel _cmdLevel = new CmdLevel("DANTE", "Dante diagnostics.");

        [ImportingConstructor]
        public DiagnosticsComponent()
        {
            TraceConstruction();
            Singleton<Interp>.Instance.AddCmd(_cmdLevel);
        }

        protected override void HandleImportsSatisfied()
        {
            // The base handling runs before Components is read.
            base.HandleImportsSatisfied();

            foreach (ICommand command in base.Components)
            {
                command.AddToLevel(_cmdLevel);
            }
        }

        public void TraceConstruction()
        {
            ServerBootstrapComponentExtensions.TraceConstructionExtension(this);
        }
    }
}
