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
            // An empty value still writes one zero word, which Decode consumes.
            yield return 0;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // Consumes the one zero word that Encode writes.
            if (!words.MoveNext()) throw new System.InvalidOperationException();
            output = 0;
            return 1;
        }
    }
}
