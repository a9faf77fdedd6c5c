/*
 * Collects every Operation exported through MEF into one shared instance and indexes the
 * operations by op code and by concrete type. Lookups go through the two TryGetOperation
 * overloads, and enumeration yields each indexed operation once.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class OperationContainer : IEnumerable<Operation>
    {
        private readonly Dictionary<uint, Operation> operationsByOpCode;
        private readonly Dictionary<Type, Operation> operationsByType;

        [ImportingConstructor]
        public OperationContainer([ImportMany] IEnumerable<Operation> operations)
        {
            try
            {
                // ToDictionary throws ArgumentException on a repeated key, so two operations with
                // the same op code, such as two classes marked OpCode(0), fail composition with an
                // ApplicationException. An Exception from a missing OpCode attribute is not caught
                // here.
                this.operationsByOpCode = operations.ToDictionary(operation => operation.OpCode, operation => operation);

                this.operationsByType = this.operationsByOpCode.Values.ToDictionary(operation => operation.GetType(), operation => operation);
            }
            catch (ArgumentException e)
            {
                throw new ApplicationException("Failed to init PRIRORA ConMon message handler due to discovered operations", e);
            }
        }

        public bool TryGetOperation(Type operationType, out Operation operation)
        {
            return this.operationsByType.TryGetValue(operationType, out operation);
        }

        public bool TryGetOperation(uint opCode, out Operation operation)
        {
            return this.operationsByOpCode.TryGetValue(opCode, out operation);
        }

        public IEnumerator<Operation> GetEnumerator()
        {
            return this.operationsByType.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
