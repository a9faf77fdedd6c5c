/*
 * Builds, once per process, a registry holding one instance of each known operation, and lets
 * callers find it by op code or by runtime type. Both maps are filled in the private constructor,
 * which is reached through the lazily created Instance. A new operation must be added to the array
 * there, and a clashing op code stops the registry from being built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Implementation.Operations;
using System.Collections;

namespace PRIRORA.WelveZo.Implementation.Operations
{
    public sealed class OperationContainer : IEnumerable<Operation>
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the instance on first access and shares that
        /// one instance across threads.
        /// </summary>
        static readonly Lazy<OperationContainer> s_instance = new Lazy<OperationContainer>(() => new OperationContainer());
        public static OperationContainer Instance { get { return s_instance.Value; } }

        readonly Dictionary<uint, Operation> m_operationMap;
        readonly Dictionary<Type, Operation> m_typeMap;

        OperationContainer()
        {
            var operations = new Operation[]
                                 {
                                     new EchoOperation(),
                                     new NoOperation(),
                                     new RequestParameterOperation(),
                                     new SetParameterOperation(),
                                     new SpiReadOperation(),
                                     new SpiWriteOperation(),
                                     new UpdateParameterOperation()
                                 };
            try
            {
                // ToDictionary throws ArgumentException on a repeated key, so two operations
                // sharing an op code, or two of one type, end up in the wrapping exception below.
                // A missing OpCodeAttribute throws a plain Exception, which passes through
                // uncaught.
                m_operationMap = operations.ToDictionary(op => op.OpCode, op => op);
                m_typeMap = m_operationMap.Values.ToDictionary(op => op.GetType(), op => op);
            }
            catch (ArgumentException e)
            {
                throw new ApplicationException("Failed to init PRIRORA ConMon message handler due to discovered operations", e);
            }
        }

        public bool TryGetOperation(Type operationType, out Operation operation)
        {
            return m_typeMap.TryGetValue(operationType, out operation);
        }

        public bool TryGetOperation(uint opCode, out Operation operation)
        {
            return m_operationMap.TryGetValue(opCode, out operation);
        }

        public IEnumerator<Operation> GetEnumerator()
        {
            return m_typeMap.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
