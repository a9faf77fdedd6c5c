/*
 * Codec for float values that stores each one as a single 32-bit word with the same bit pattern,
 * so 1.0f becomes 0x3F800000 and decodes back exactly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    [Export(typeof(TypeCodec))]
    [Type(typeof(float))]
    sealed class ImageConverter : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            var bytes = BitConverter.GetBytes((float)obj);
            yield return BitConverter.ToUInt32(bytes, 0);
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // An exhausted stream is an error rather than a default value.
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }

            var code = words.Current;
            var bytes = BitConverter.GetBytes(code);
            output = BitConverter.ToSingle(bytes, 0);
            // One word is consumed whatever maxWords is.
            return 1;
        }
    }
}
