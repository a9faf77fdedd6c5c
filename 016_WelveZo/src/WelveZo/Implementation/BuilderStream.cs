using System;
using System.Collections.Generic;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    [TypeAttribute(typeof(UInt32))]
    internal sealed class BuilderStream : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            // Encoding unboxes as int, so the object must be a boxed int; a boxed uint would throw
            // InvalidCastException.
            yield return (uint) (int) obj;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // Decoding needs one word and yields a boxed uint.
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }
            var value = words.Current;
            output = value;
            return 1;
        }
    }
}
