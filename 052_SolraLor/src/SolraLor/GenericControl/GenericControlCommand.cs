/*
 * Abstract ICommand base whose explicit Cmd getter always throws NotSupportedException, so reading
 * Cmd through the interface fails unless a subclass reimplements it.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{

    internal abstract class GenericControlCommand : ICommand
    {
        protected GenericControlCommand()
        {
        }

        CmdBase ICommand.Cmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
