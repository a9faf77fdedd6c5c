/*
 * Shared base for commands that resolve a user-supplied operation name to an operation from the
 * operation container.
 */
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Implementation.Operations;
using System;
using System.Linq;

namespace PRIRORA.WelveZo.Diagnostics
{
    internal abstract class OperationCommand : Command
    {
        public Operation GetOperation(UserArgumentValues arguments)
        {
            string prop;

            // A missing argument returns null with no message, while an unmatched name prints one
            // first.
            if (!arguments.GetValueForArgument(OperationNameArgumentName, out prop)) return null;

            // The match is a case-sensitive substring test on the class name, and the first hit in
            // container order wins.
            var op = OperationContainer.Instance.FirstOrDefault(operation => operation.GetType().Name.Contains(prop));
            if (op == null)
            {
                Console.WriteLine("Unknown operation: " + prop);
                return null;
            }
            return op;
        }
    }
}
