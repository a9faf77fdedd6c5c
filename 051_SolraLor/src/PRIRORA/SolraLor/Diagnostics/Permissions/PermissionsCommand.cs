/*
 * Collects every exported PermissionsCommand through MEF and places each one's Cmd under a single
 * "Permission" command level, which is itself exported as a Command. Subclasses only supply Cmd,
 * and the nested CommandLevel builds the level once, when composition calls its constructor.
 */
using PRIRORA.CmdInterp;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace PRIRORA.SolraLor.Diagnostics.Permissions
{
    public abstract class PermissionsCommand
    {
        protected PermissionsCommand()
        {
        }

        public abstract CmdBase Cmd
        {
            get;
        }

        [Export(typeof(Command))]
        public class CommandLevel : Command
        {
            readonly CmdLevel cmdLevel;

            [ImportingConstructor]
            private CommandLevel([ImportMany] IEnumerable<PermissionsCommand> commands)
            {
                cmdLevel = new CmdLevel("Permission",
                                       "Add, remove and interrogate I/O Net permissions");

                // Each subclass getter is read exactly once here, so the level keeps the Cmd
                // instance built at composition time.
                foreach (PermissionsCommand command in commands)
                    cmdLevel.AddCmd(command.Cmd);
            }

            public override CmdBase Cmd
            {
                get
                {
                    return cmdLevel;
                }
            }
        }
    }
}
