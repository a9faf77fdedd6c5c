/*
 * Abstract codec base whose Encode produces no words at all.
 */
namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using System.Collections.Generic;

    internal abstract class ContextDesigner : TypeCodec
    {
        protected ContextDesigner()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            yield break;
        }
    }
}
