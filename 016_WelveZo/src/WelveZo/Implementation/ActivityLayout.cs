using System;
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    [TypeAttribute(typeof(uint))]
    internal sealed class ActivityLayout : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            // The boxed value may be a uint or an int; each is unboxed as its own type.
            yield return obj is uint u ? u : (uint)(int)obj;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // Always consumes exactly one word, ignoring maxWords.
            if (!words.MoveNext()) throw new InvalidOperationException();
            uint value = words.Current;
            output = value;
            return 1;
        }
    }
}
