/*
 * Echo operation under op code 4; it ignores its arguments and passes an empty encoder output
 * sequence to the base BuildPayloads.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System.ComponentModel.Composition;
    using System.Linq;

    using global::PRIRORA.WelveZo.Streaming;

    using DanteFacade.ConMon;

    [Export(typeof(Operation))]
    [OpCode(0x00000004)]
    public class EchoOperation : Operation
    {
        public override MessagePayload[] BuildMessagePayloads(Arguments arguments)
        {
            return this.BuildPayloads(Enumerable.Empty<EncoderOutput>());
        }
    }
}
