/*
 * Gives operation-based commands a shared lookup from the user's operation name argument to an
 * instance in the operation container.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;

namespace PRIRORA.WelveZo.Diagnostics
{
    internal abstract class OperationCommand : Command
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        protected OperationCommand()
        {}

        public WelveZo.Implementation.Operations.Operation GetOperation(UserArgumentValues arguments)
        {
            string operationName;
            // A missing argument yields null without printing anything, and callers simply return.
            if (!arguments.GetValueForArgument(OperationNameArgumentName, out operationName))
                return null;

            // Matching is a case-sensitive substring test on type names, and the first hit in
            // container order wins, so "Status" selects the first type whose name contains it.
            var operation =
                Implementation.Operations.OperationContainer.Instance.FirstOrDefault(candidate => candidate.GetType().Name.Contains(operationName));
            if (operation == null)
                Console.WriteLine("Unknown operation: " + operationName);

            return operation;
        }
    }
}
