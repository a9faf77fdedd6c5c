/*
 * Registers a console command, exported through MEF as a Command, that prints the class names of
 * every operation held by the operation container.
 */
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Implementation.Operations;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Diagnostics
{
    [Export(typeof(Command))]
    internal class ListOperationsCommand : Command
    {
        public override CmdBase BuildCmd
        {
            get { return new Cmd("OPerations", "Print supported PRIRORA vendor operations", PrintOperations); }
        }

        private void PrintOperations()
        {
            // Every "Operation" substring is removed from each class name, so a class named
            // VolumeOperation prints as Volume.
            Console.WriteLine("PRIRORA vendor message operations:\n" +
                              OperationContainer.Instance.Select(operation => operation.GetType().Name.Replace("Operation", string.Empty)).AsString(true, false, " "));
        }
    }
}
