/*
 * Codec for a single unsigned 32-bit value that is written as exactly one word and read back from
 * one word.
 */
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
            // Encoding accepts a boxed uint or a boxed int; any other type would throw
            // InvalidCastException.
            yield return obj is uint ? (uint) obj : (uint) (int) obj;
        }

        /// <summary>
        /// Decode ignores maxWords, throws if the enumerator has no word left, and reports one word
        /// consumed.
        /// </summary>
        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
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
