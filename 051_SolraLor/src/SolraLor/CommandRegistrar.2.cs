/*
 * Adds the command of every imported Command component to the command level of the imported
 * CmdLevelProvider, once composition has satisfied this shared bootstrap part's imports. Nothing
 * is added before HandleImportsSatisfied runs.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Diagnostics;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class CommandRegistrar : InitComponentImporter<Command>, IServerBootstrapComponent
    {
        /// <summary>
        /// Backing field for the private property below, which composition sets through [Import].
        /// </summary>
        private CmdLevelProvider cmdLevelProvider;

        /// <summary>
        ///   Gets or sets the command level provider to which all commands found will be added.
        /// </summary>
        [Import]
        private CmdLevelProvider CmdLevelProvider
        {
            get
            {
                return cmdLevelProvider;
            }
            set
            {
                cmdLevelProvider = value;
            }
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();
            // The level is read once and shared by the whole loop. Each component's Cmd getter is
            // read here and its result added.
            var cmdLevel = CmdLevelProvider.CmdLevel;
            foreach (var cmdComposer in Components)
                cmdLevel.AddCmd(cmdComposer.Cmd);
        }
    }
}
