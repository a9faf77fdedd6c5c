/*
 * Base for commands with no console form. Reading BuildCmd throws NotSupportedException, so
 * PriroraConmon's constructor would throw for an exported subclass.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
using Command = PRIRORA.WelveZo.Diagnostics.Command;

namespace WelveZo.Diagnostics
{
    internal abstract class NotSupportedCommand : Command
    {
        public override CmdBase BuildCmd
        {
            get { throw new NotSupportedException(); }
        }
    }
}
