using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using Utils;
using PRIRORA.SolraLor.Diagnostics;

namespace SolraLor
{
    /// <summary>
    /// Shared creation policy means registration runs once per container, not once per import.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(SymbolContextStubLoader))]
    internal class CommandRegistrar : SymbolContextStubLoader
    {
        /// <summary>
        /// When no command level is exported, registration is skipped silently. A provider whose
        /// level is null is treated as a configuration error.
        /// </summary>
        [ImportingConstructor]
        private CommandRegistrar(
            [Import(AllowDefault = true)] IProvidesCmdLevel cmdLevelProvider,
            [ImportMany] IEnumerable<Command> commands)
        {
            if (cmdLevelProvider == null) return;

            var level = cmdLevelProvider.CmdLevel;
            if (level == null) throw new ArgumentException("Level provided is null", "cmdLevelProvider");

            foreach (var option in commands)
            {
                level.HideMethod(option.Cmd);
            }
        }
    }
}
