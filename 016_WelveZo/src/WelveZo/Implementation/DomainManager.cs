/*
 * Codec registered for void. It writes one placeholder word; on decode it consumes one word and
 * outputs a boxed int zero, whatever that word holds.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    [TypeAttribute(typeof(void))]
    internal sealed class DomainManager : TypeCodec
    {
        /// <summary>
        /// Writes a single zero word, which Decode consumes.
        /// </summary>
        public override IEnumerable<uint> Encode(object obj)
        {
            yield return 0;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // An empty enumerator throws here instead of yielding an output.
            if (!words.MoveNext()) throw new System.InvalidOperationException();
            output = 0;
            return 1;
        }
    }
}
