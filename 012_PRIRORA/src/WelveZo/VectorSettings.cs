using System.Collections.Generic;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo 
{
    /// <summary>
    /// A codec base whose Encode yields no words unless a subclass overrides it.
    /// </summary>
    internal abstract class VectorSettings : TypeCodec
    {
        protected VectorSettings() { }

        public override IEnumerable<uint> Encode(object obj)
        {
            yield break;
        }
    }
}
