using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor.Diagnostics.Snapshotting
{
    /// <summary>
    /// An exportable SolraLor snapshotting command.
    /// </summary>
    public abstract class SnapshottingCommand
    {
        /// <summary>
        /// Gets the command to carry out.
        /// </summary>
        public abstract CmdBase Cmd { get; }

        /// <summary>
        /// A snapshotting base command
        /// </summary>
        [Export(typeof(Command))]
        public class CommandLevel : Command
        {
            private readonly CmdLevel level;

            /// <summary>
            /// MEF supplies every exported SnapshottingCommand; each command's Cmd is read once
            /// here, and null ones are dropped so optional commands can opt out.
            /// </summary>
            [ImportingConstructor]
            private CommandLevel([ImportMany] IEnumerable<SnapshottingCommand> commands)
            {
                level = new CmdLevel("SNAPshot",
                    "Interact with I/O Net snapshots.");
                foreach (CmdBase b in commands.Select(command => command.Cmd).WhereNotNull())
                {
                    level.AddCmd(b);
                }
            }

            /// <summary>
            /// Gets the root snapshotting command.
            /// </summary>
            public override CmdBase Cmd
            {
                get
                {
                    return level;
                }
            }
        }
    }
}
