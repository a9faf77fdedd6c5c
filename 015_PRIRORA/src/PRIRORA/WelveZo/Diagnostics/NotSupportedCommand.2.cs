/*
 * Base for commands whose BuildCmd getter always throws NotSupportedException, so building one
 * into a command level fails.
 */
using System;
using PRIRORA.CmdInterp;

namespace PRIRORA.WelveZo.Diagnostics
{
    internal abstract class NotSupportedCommand : Command
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        protected NotSupportedCommand()
        {}

        public override CmdBase BuildCmd { get { throw new NotSupportedException(); } }
    }
}
