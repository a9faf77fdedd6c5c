/*
 * Creates a DANTE command level and registers it with the shared interpreter when MEF constructs
 * this bootstrap export. Once imports are satisfied, each imported ICommand is attached to that
 * level.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Sets up the dante module.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class ConnectionContext : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        private readonly CmdLevel danteLevel = new CmdLevel("DANTE", "Dante diagnostics.");

        [ImportingConstructor]
        public ConnectionContext()
        {
            TraceConstruction();

            // The level is registered here in the constructor, so it exists before
            // HandleImportsSatisfied adds commands to it.
            Singleton<Interp>.Instance.AddCmd(danteLevel);
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            // Components holds the imported ICommand exports; each one places itself under the
            // DANTE level.
            foreach (ICommand command in Components)
                command.AddToLevel(danteLevel);
        }

        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }
    }
}
