using System.ComponentModel.Composition;

using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

using PRIRORA.CmdInterp;

using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.Diagnostics.ServiceDiscovery;


namespace TempestDante.Diagnostics
{
    /// <summary>
    /// Imports components, sets up command-level tree.
    /// </summary>
    [Export(typeof(ICommand))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DiagnosticsCommandImporter : InitComponentImporter<IDiagnosticCommandSource>, ICommand
    {
        /// <summary>
        /// Command level to be walked to by the command shell. 
        /// Insert into top-level.
        /// </summary>
        readonly CmdLevel commandLevel = new CmdLevel("Tempest", "Tempest-based Dante diagnostics.");

        /// <summary>
        /// Command level to be walked to by the command shell. 
        /// Insert into top-level.
        /// </summary>
        public CmdLevel CommandLevel
        {
            get
            {
                // The field is readonly and initialised inline, so this only guards against access
                // through a partly constructed instance.
                PriroraAssert.Assert(commandLevel != null);
                return commandLevel;
            }
        }

        /// <summary>
        /// Import handler: build the command level tree.
        /// </summary>
        protected override void HandleImportsSatisfied()
        {
            // Base handling must run first so that Components is populated before it is enumerated
            // below.
            base.HandleImportsSatisfied();


            // Insert display commands.

            foreach (IDiagnosticCommandSource imp in Components)
            {
                // Each imported source contributes exactly one command; a source exported twice
                // would add its command twice.
                commandLevel.AddCmd(imp.CreateCommand());                
            }
            
            // Insert browsed-device names index display command.

            commandLevel.AddCmd(new BrowsedDevicesDisplayCommand().CreateCommand());

            // Insert Service Discovery diagnostic level.

            commandLevel.AddCmd(new ServiceDiscoveryCommandLevel().CmdLevel);
        }


        /// <summary>
        /// Command level to be walked to by the command shell.
        /// </summary>
        /// <param name="level">Command level the diagnostic level will be inserted into.</param>
        void ICommand.AddToLevel(CmdLevel level) => level.AddCmd(this.commandLevel);
    }
}
