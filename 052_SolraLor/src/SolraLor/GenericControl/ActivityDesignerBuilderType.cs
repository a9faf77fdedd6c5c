/*
 * Abstract command base whose `Cmd`, when read through the `ICommand` interface, always throws
 * `NotSupportedException`.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{
    internal abstract class ActivityDesignerBuilderType : ICommand
    {
        CmdBase ICommand.Cmd => throw new NotSupportedException();
    }
}
