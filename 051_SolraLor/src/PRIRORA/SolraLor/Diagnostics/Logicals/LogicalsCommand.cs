/*
 * Collects every exported LogicalsCommand through MEF and places each one's Cmd under a single
 * "Logicals" command level, which is itself exported as a Command. Subclasses only supply Cmd, and
 * the nested CommandLevel builds the level once, when composition calls its constructor.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.Domains;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace PRIRORA.SolraLor.Diagnostics.Logicals
{
    public abstract class LogicalsCommand
    {
        protected LogicalsCommand()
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
            private CommandLevel([ImportMany] IEnumerable<LogicalsCommand> commands)
            {
                cmdLevel = new CmdLevel("Logicals",
                                       "Interact with logical devices.");

                // Each subclass getter is read exactly once here, so the level keeps the Cmd
                // instance built at composition time.
                foreach (LogicalsCommand command in commands)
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
