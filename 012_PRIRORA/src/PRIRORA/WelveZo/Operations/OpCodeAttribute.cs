/*
 * Attribute holding the numeric op code that Operation.OpCode reads from each annotated operation
 * class.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System;

    public class OpCodeAttribute : Attribute
    {
        private readonly uint m_opCode;

        public OpCodeAttribute(uint opCode)
        {
            this.m_opCode = opCode;
        }

        public uint OpCode => this.m_opCode;
    }
}
