using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    [TypeAttribute(typeof(void))]
    internal sealed class DomainManager : TypeCodec
    {
        /// <summary>
        /// Writes a single zero word, yet Decode consumes none, so the encoded and decoded word
        /// counts differ.
        /// </summary>
        public override IEnumerable<uint> Encode(object obj)
        {
            yield return 0;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // Output is a boxed int zero.
            output = 0;
            return 0;
        }
    }
}
