/*
 * Abstract base for diagnostics commands whose Cmd, when read through the ICommand interface,
 * throws NotSupportedException.
 */
using System;
using PRIRORA.CmdInterp;
using Diagnostics = PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{
    internal abstract class OptionsLayoutConditionInfo : Diagnostics.ICommand
    {
        protected OptionsLayoutConditionInfo()
        { }


        CmdBase Diagnostics.ICommand.Cmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
