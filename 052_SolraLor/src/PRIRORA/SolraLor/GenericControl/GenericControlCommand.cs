namespace PRIRORA.SolraLor.GenericControl
{
    using System;

    using Diagnostics;
    using UtilsLib;
    using CmdInterp;

    /// <summary>
    /// A base type for generic control diagnostics command generation types.
    /// </summary>
    internal abstract class GenericControlCommand : ICommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericControlCommand"/> class.
        /// This class can only meaningfully be specialised.
        /// </summary>
        protected GenericControlCommand()
        {
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        CmdBase ICommand.Cmd => throw new NotSupportedException();
    }
}
