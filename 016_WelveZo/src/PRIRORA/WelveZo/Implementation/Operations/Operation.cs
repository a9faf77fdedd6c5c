/*
 * Defines the base for protocol operations, each identified by a numeric op code that by default
 * is read from an OpCodeAttribute on the concrete class. A shared static counter hands out ids for
 * multi-part messages.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Operations
{
    public class OpCodeAttribute : Attribute
    {
        readonly uint m_opCode;

        public OpCodeAttribute(uint opCode)
        {
            m_opCode = opCode;
        }

        public uint OpCode { get { return m_opCode; } }
    }

    public abstract class Operation
    {
        protected Operation()
        {}

        private static uint s_multiPartMessageId = 1;
        public static uint GetNewMultiPartMessageId()
        {
            // Post-increment returns the current value, so the first id is 1, then 2, and so on.
            return s_multiPartMessageId++;
        }

        public virtual uint OpCode
        {
            get
            {
                var attribute = AttributeHelpers.GetAttribute<OpCodeAttribute>(this, false);
                if (attribute == null)
                    throw new Exception("Annotate with " + typeof (OpCodeAttribute) + " or override");
                
                return attribute.OpCode;
            }
        }

        public virtual bool SupportsMultiPartMessaging { get { return false; } }
    }

    [OpCode(4)]
    public sealed class EchoOperation : Operation {}
}
