/*
 * Abstract ICommand base whose Cmd, reached only through the interface, throws
 * NotSupportedException, so any registration that reads Cmd from such an instance fails.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{
    internal abstract class ActivatorStackMemoryResolver : ICommand
    {
        protected ActivatorStackMemoryResolver()
        {
        }

        /// <summary>
        /// Throws not supported exception
        /// </summary>
        CmdBase ICommand.Cmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
