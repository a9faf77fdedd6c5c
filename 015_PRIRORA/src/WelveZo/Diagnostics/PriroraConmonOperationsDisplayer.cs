/*
 * Exports the OPerations console command. It prints each registered operation's type name with
 * "Operation" removed, so EchoOperation prints as Echo.
 */
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
using Command = PRIRORA.WelveZo.Diagnostics.Command;

namespace WelveZo.Diagnostics
{
    [Export(typeof(Command))] internal class PriroraConmonOperationsDisplayer : Command
    {
        public override CmdBase BuildCmd
        {
            get { return new Cmd("OPerations", "Print supported PRIRORA vendor operations", PrintOperations); }
        }

        private void PrintOperations()
        {
            // Replace removes every occurrence of "Operation" in the name, not only a trailing
            // one.
            var opNames = OperationContainer.Instance.Select(op => op.GetType().Name.Replace("Operation", string.Empty)).AsString(true, false, " ");

            System.Console.WriteLine($"PRIRORA vendor message operations:\n{opNames}");
        }
    }
}
