/*
 * Base for command types that implement ICommand but supply no command object: reading Cmd through
 * the interface always throws NotSupportedException.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{
    internal abstract class CommandStub : ICommand
    {
        protected CommandStub()
        {
        }

        CmdBase ICommand.Cmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
