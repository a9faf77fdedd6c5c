/*
 * Op code 0 operation that keeps the base defaults: Result.None on decode and null payloads.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System.ComponentModel.Composition;

    [Export(typeof(Operation))]
    [OpCode(0)]
    public class NoOperation : Operation
    {
    }
}
