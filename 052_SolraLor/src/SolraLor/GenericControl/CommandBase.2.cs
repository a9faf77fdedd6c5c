/*
 * Abstract ICommand base whose Cmd getter throws NotSupportedException, so a registered derived
 * command needs its own ICommand.Cmd.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{
    internal abstract class CommandBase : ICommand
    {
        CmdBase ICommand.Cmd
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        protected CommandBase()
        {
        }
    }
}
