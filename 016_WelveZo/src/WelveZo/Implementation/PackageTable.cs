/*
 * Codec for void that writes a single zero word for any object. Decode reads back one word and
 * yields 0.
 */
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    [TypeAttribute(typeof(void))]
    internal sealed class PackageTable : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            // The object passed in is ignored.
            yield return 0;
        }

        /// <summary>
        /// Consumes the one zero word that Encode writes.
        /// </summary>
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // Throws when no word is left to consume.
            if (!words.MoveNext()) throw new System.InvalidOperationException();
            output = 0;
            return 1;
        }
    }
}
