namespace PRIRORA.SolraLor.GenericControl
{
    using System.ComponentModel.Composition;
    using Diagnostics;
    using PRIRORA.SolraLor.Diagnostics.Init;

    using UtilsLib;
    using UtilsLib.Platform.Composition;
    using CmdInterp;

    /// <summary>
    ///     A component module to participate in network communication for the <c>SolraLor.GenericControl</c>
    ///     library.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class GenericControlBootstrapComponent :
        InitComponentImporter<Diagnostics.ICommand>, IServerBootstrapComponent
    {
        /// <summary>
        ///     The command level holding the commands of this library.
        /// </summary>
        private readonly CmdLevel commandLevel = new CmdLevel("GenericControl", "Commands related to SolraLor.GenericControl.");

        /// <summary>
        ///     Prevents a default instance of the <see cref="GenericControlBootstrapComponent" /> class from being created.
        /// </summary>
        private GenericControlBootstrapComponent()
        {
            // Construction is traced as soon as the shared component is created by composition.
            this.TraceConstruction();
        }

        /// <inheritdoc />
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        /// <summary>
        /// Called when the imports are satisfied; registers the command level and all imported commands.
        /// </summary>
        protected override void HandleImportsSatisfied()
        {
            // The base handling runs first so that Components is filled before it is enumerated.
            base.HandleImportsSatisfied();

            // This level is added to the SolraLor command level before its commands are added.
            SolraLorCmdLevel.AddCmd(this.commandLevel);

            foreach (var command in this.Components)
            {
                // Each imported command adds its command to this library's level; a command whose
                // Cmd throws stops registration of the rest.
                this.commandLevel.AddCmd(command.Cmd);
            }
        }
    }
}
