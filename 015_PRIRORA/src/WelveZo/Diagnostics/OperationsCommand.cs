/*
 * Defines the OPerations command, which prints the type name of each operation in the container
 * with "Operation" removed. For example, a type named FooOperation prints as Foo.
 */
namespace WelveZo.Diagnostics
{
    using PRIRORA.WelveZo.Operations;
    using PRIRORA.UtilsLib;
    using PRIRORA.CmdInterp;
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;

    [Export(typeof(CommandProvider))]
    internal class OperationsCommand : CommandProvider
    {
        private readonly OperationContainer operations;

        /// <summary>
        /// MEF supplies the container through the constructor here, not through a field import.
        /// </summary>
        [ImportingConstructor]
        public OperationsCommand([Import] OperationContainer operationContainer)
        {
            operations = operationContainer;
        }

        public override Cmd Command => new Cmd("OPerations", "Print supported PRIRORA vendor operations",
                PrintOperations);

        private void PrintOperations()
        {
            string text = "PRIRORA vendor message operations:\n";
            text += operations.Select(GetOperationName).AsString(true);
            Console.WriteLine(text);
        }

        private static string GetOperationName(Operation operation)
        {
            // Replace removes every occurrence of "Operation" in the name, not only a trailing
            // one.
            return operation.GetType().Name.Replace("Operation", string.Empty);
        }
    }
}
