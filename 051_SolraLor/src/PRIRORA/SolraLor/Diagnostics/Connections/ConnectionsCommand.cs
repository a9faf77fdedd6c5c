using System.Collections.Generic;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;

namespace PRIRORA.SolraLor.Diagnostics.Connections
{ 
    /// <summary>
    /// An abstract base class for any command that is to inspect network connections.
    /// </summary>
    public abstract class ConnectionsCommand : Command
    {
        protected ConnectionsCommand() { }

        /// <summary>
        /// Exports the connections inspection command subgroup.
        /// </summary>
        [Export(typeof(Command))]
        public class CommandLevel : Command
        {
            /// <summary>
            /// The level gathers every exported ConnectionsCommand as a sub-command, so a new
            /// connection command only needs an Export of that type to appear here.
            /// </summary>
            readonly CmdLevel level = new CmdLevel("CONNections", "Commands that interrogate connections on the network.");

            [ImportingConstructor]
            private CommandLevel([ImportMany]IEnumerable<ConnectionsCommand> commands)
            {
                foreach (ConnectionsCommand command in commands)
                    level.AddCmd(command.Cmd);
            }

            public override CmdBase Cmd { get { return level; } }
        }
    }
}
