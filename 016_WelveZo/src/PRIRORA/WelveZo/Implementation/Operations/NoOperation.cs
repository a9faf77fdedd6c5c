/*
 * Declares the operation with op code 0, adding nothing to Operation.
 */
using PRIRORA.WelveZo.Implementation.Operations;

namespace PRIRORA.WelveZo.Implementation.Operations
{
    [OpCode(0)]
    public class NoOperation : Operation
    {
        public NoOperation() {}
    }
}
