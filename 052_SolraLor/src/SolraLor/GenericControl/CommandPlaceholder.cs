using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor.GenericControl.Diagnostics;

namespace SolraLor.GenericControl
{
    // Placeholder, do NOT remove as is necessary for IMPS dependencies to be setup correctly (at the moment)
    // for Transistor import from GenericControl.
    internal abstract class CommandPlaceholder : ICommand
    {
        protected CommandPlaceholder() { }

        #region ICommand Members
        CmdBase ICommand.Cmd
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }
}
