using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    [Export(typeof(TypeCodec))]
    [Type(typeof(uint))]
    sealed class PackageDesigner : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            // Accepts a boxed uint or a boxed int.
            // Negative ints keep their bit pattern, so -1 becomes 0xFFFFFFFF.
            yield return obj is uint ? (uint) obj : (uint) (int) obj;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }

            // Decoded as uint, so a value encoded from int comes back as a different boxed type.
            var code = words.Current;
            output = code;
            return 1;
        }
    }
}
