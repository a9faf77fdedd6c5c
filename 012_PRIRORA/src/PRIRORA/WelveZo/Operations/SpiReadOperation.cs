/*
 * Exports an Operation under op code 6, adding no members of its own.
 */
using System.ComponentModel.Composition;

namespace PRIRORA.WelveZo.Operations
{
    [Export(typeof(Operation))]
    [OpCode(6)]
    public sealed class SpiReadOperation : Operation
    {

    }
}
