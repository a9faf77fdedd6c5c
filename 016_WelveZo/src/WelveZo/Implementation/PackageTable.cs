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
            // A void parameter still sends one zero word.
            yield return 0;
        }

        /// <summary>
        /// Consumes no words on decode, so only the result code follows.
        /// </summary>
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            output = 0;
            return 0;
        }
    }
}
