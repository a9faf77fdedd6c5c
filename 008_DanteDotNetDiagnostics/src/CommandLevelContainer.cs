/*
 * Generic base for a command shown as a sub-level: subclasses supply the level, and commands
 * exported under the TCommand contract are added to it.
 */
namespace DanteDotNet.Diagnostics
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics.ConMon;

    // Command level that collects every command exported under its own contract type.
    internal abstract class CommandLevelContainer<TCommand> : Command
        where TCommand : Command
    {
        [ImportMany]
        private IEnumerable<TCommand> commands;

        public abstract CmdLevel CommandLevel { get; }

        public override CmdBase Cmd
        {
            get
            {
                CmdLevel level = CommandLevel;
                // MEF fills the commands field after construction, so Cmd must be read only once
                // composition is complete.
                foreach (TCommand command in commands)
                {
                    level.AddCmd(command.Cmd);
                }

                return level;
            }
        }
    }
}
