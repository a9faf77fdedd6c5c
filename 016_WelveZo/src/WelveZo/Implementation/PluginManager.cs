namespace WelveZo.Implementation
{
    using PRIRORA.WelveZo;
    using PRIRORA.WelveZo.Implementation.Streaming;
    using System.Collections.Generic;

    [TypeAttribute(typeof(void))]
    internal sealed class PluginManager : TypeCodec
    {
        public PluginManager()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            // An empty value still writes one zero word, yet Decode consumes none, so encoding and
            // decoding are not length-symmetric.
            yield return 0;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // Reports zero words consumed and reads nothing from the stream.
            output = 0;
            return 0;
        }
    }
}
