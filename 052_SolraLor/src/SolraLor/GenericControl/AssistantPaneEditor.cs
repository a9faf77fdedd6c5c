/*
 * Abstract ICommand base with a protected constructor; reading Cmd through the interface throws
 * NotSupportedException.
 */
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;
using PRIRORA.UtilsLib;
using System;

namespace SolraLor.GenericControl
{
    internal abstract class AssistantPaneEditor : ICommand
    {
        protected AssistantPaneEditor()
        {
        }

        CmdBase ICommand.Cmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
