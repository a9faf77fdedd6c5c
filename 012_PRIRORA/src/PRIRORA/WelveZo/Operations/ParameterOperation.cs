/*
 * Base for parameter operations; it receives a shared MenuResolver through MEF and exposes it to
 * subclasses as ILooksUpTypeCodecs.
 */
namespace PRIRORA.WelveZo.Operations
{
    using System.ComponentModel.Composition;

    using global::WelveZo;

    using PRIRORA.WelveZo.Streaming;

    public abstract class ParameterOperation : Operation
    {
        [Import(RequiredCreationPolicy = CreationPolicy.Shared)]
        private MenuResolver typeCodecLookup;

        protected ILooksUpTypeCodecs TypeCodecLookup => this.typeCodecLookup;
    }
}
