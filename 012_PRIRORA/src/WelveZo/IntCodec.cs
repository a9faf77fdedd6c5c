/*
 * Stores an int in one word by reinterpreting its bits, so -1 encodes as 4294967295 and decodes
 * back to -1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    [Type(typeof (int))]
    [Export(typeof (TypeCodec))]
    internal sealed class IntCodec : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            var my = (int) obj;
            yield return (uint) my;
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            // maxWords is ignored; one word is always read, and a missing word throws.
            if (!words.MoveNext())
                throw new InvalidOperationException();

            var currWord = words.Current;
            output = (int) currWord;
            return 1;
        }
    }
}
