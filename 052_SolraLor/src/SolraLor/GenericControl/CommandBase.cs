/*
 * Abstract base for diagnostic commands; reading Cmd through the interface throws
 * NotSupportedException unless a derived class reimplements it.
 */
using PRIRORA.CmdInterp;
using System;

namespace SolraLor.GenericControl
{
    internal abstract class CommandBase : PRIRORA.SolraLor.GenericControl.Diagnostics.ICommand
    {
        protected CommandBase()
        {
        }

        CmdBase PRIRORA.SolraLor.GenericControl.Diagnostics.ICommand.Cmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
