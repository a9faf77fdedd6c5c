/*
 * Exports an Operation under op code 5, adding no members of its own.
 */
using System.ComponentModel.Composition;

namespace PRIRORA.WelveZo.Operations
{
    [Export(typeof(Operation))]
    [OpCode(5)]
    public sealed class SpiWriteOperation : Operation
    {

    }
}
