/*
 * Abstract command base whose BuildCmd throws NotSupportedException unless a subclass overrides
 * it.
 */
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Implementation.Operations;
using System;

namespace PRIRORA.WelveZo.Diagnostics
{
    internal abstract class NotSupportedCommand : Command
    {
        public override CmdBase BuildCmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
