/*
 * Codec for bool values, one word each: true is written as 1 and false as 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    [Export(typeof(TypeCodec))]
    [Type(typeof(bool))]
    sealed class OptionsCollection : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            yield return ((bool) obj) ? 1u : 0u;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            if (!words.MoveNext())
            {
                throw new InvalidOperationException();
            }
            var code = words.Current;

            // Words other than 0 and 1 decode to null, so 2 gives null output, yet one word is
            // still reported as consumed so the caller's position stays in step.
            output = DecodeBool(code);
            return 1;
        }

        static object DecodeBool(uint code)
        {
            switch (code)
            {
                case 0:
                    return false;
                case 1:
                    return true;
            }

            return null;
        }
    }
}
