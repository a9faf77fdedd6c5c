/*
 * Adds an OPerations command that prints the operations held by the shared operation container,
 * enumerated each time the command runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using static System.String;

namespace PRIRORA.WelveZo.Diagnostics
{
    [Export(typeof(Command))]
    internal class ListOperationsCommand : Command
    {
        public ListOperationsCommand()
        {}

        public override CmdBase BuildCmd { get { return new Cmd("OPerations", "Print supported PRIRORA vendor operations", SupportedOperationList); } }

        /// <summary>
        /// List factory supported operations.
        /// </summary>
        private void SupportedOperationList()
        {
            // Names are shortened by removing every occurrence of "Operation", so a type named
            // GetStatusOperation prints as GetStatus.
            Console.WriteLine("PRIRORA vendor message operations:\n" +
                              Implementation.Operations.OperationContainer.Instance.Select(operation => operation.GetType().Name.Replace("Operation", Empty)).AsString(true));
        }
    }
}
