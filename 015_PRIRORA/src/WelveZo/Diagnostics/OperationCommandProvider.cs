/*
 * Resolves a command's operation argument to an Operation from the shared OperationContainer by
 * matching type names. It prints a message when no type matches.
 */
namespace WelveZo.Diagnostics
{
    using PRIRORA.WelveZo.Operations;
    using PRIRORA.CmdInterp;
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;

    internal abstract class OperationCommandProvider : CommandProvider
    {
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private OperationContainer operations;

        public Operation FindOperation(UserArgumentValues argumentValues)
        {
            Operation operation;
            OperationNameMatcher matcher = new OperationNameMatcher();
            // The argument value is written straight into the matcher's field, and a missing
            // argument returns null without printing anything.
            if (!argumentValues.GetValueForArgument(CommandProvider.OperationArgumentName, out matcher.Name))
            {
                return null;
            }

            // The first match in container order wins, so a name that is a substring of several
            // type names picks whichever comes first.
            operation = operations.FirstOrDefault<Operation>(matcher.Matches);
            if (operation == null)
            {
                Console.WriteLine("Unknown operation: " + matcher.Name);
                return null;
            }

            return operation;
        }

        private sealed class OperationNameMatcher
        {
            public string Name;

            public bool Matches(Operation operation)
            {
                // This is a case-sensitive substring test on the runtime type name, not an exact
                // comparison.
                return operation.GetType().Name.Contains(this.Name);
            }
        }
    }
}
