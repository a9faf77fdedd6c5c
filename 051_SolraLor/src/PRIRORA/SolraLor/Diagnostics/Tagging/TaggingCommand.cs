/*
 * Tagging commands are gathered through composition. Every exported TaggingCommand is imported
 * into the nested CommandLevel, whose constructor adds each one's Cmd to a single Tagging level.
 * That level is then exported as an ordinary Command, so it is registered alongside the other
 * diagnostic commands.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;

namespace PRIRORA.SolraLor.Diagnostics.Tagging
{
    public abstract class TaggingCommand
    {
        public abstract CmdBase Cmd { get; }

        /// <summary>
        /// Exported as a Command, so all tagging commands appear under one Tagging level within
        /// SOLRALOR.
        /// </summary>
        [Export(typeof(Command))]
        public class CommandLevel : Command
        {
            private readonly CmdLevel level;

            [ImportingConstructor]
            private CommandLevel([ImportMany] IEnumerable<TaggingCommand> commands)
            {
                level = new CmdLevel("Tagging", "Interact with metadata tags.");

                // Cmd is read once per command here. CREATE, DELETE, LIST and TAG build a new Cmd
                // on every read, so the instance added at this point is the one the level keeps.
                foreach (var taggingCommand in commands)
                    level.AddCmd(taggingCommand.Cmd);
            }

            public override CmdBase Cmd
            {
                get { return level; }
            }
        }
    }
}
