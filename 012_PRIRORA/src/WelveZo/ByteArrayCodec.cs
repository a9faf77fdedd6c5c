/*
 * Encodes a byte array as one word per byte and decodes words back into bytes, stopping at
 * maxWords or at the end of the words.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    [Export(typeof (TypeCodec))]
    [Type(typeof (byte[]))]
    internal sealed class ByteArrayCodec : TypeCodec
    {
        #region TypeCodec Overrides

        public override IEnumerable<uint> Encode(object obj)
        {
            var bytes = obj as byte[];
            // A null or non-array argument makes obj null, and Select then throws
            // ArgumentNullException.
            return bytes.Select(ToWord);
        }

        public override uint Decode(IEnumerator<uint> words, uint maxWords, out object output)
        {
            var result = new List<byte>();
            uint wordsUsed = 0;
            // The limit is checked before MoveNext, so no word past maxWords is consumed; maxWords
            // 0 yields an empty array.
            while (wordsUsed++ < maxWords && words.MoveNext())
                result.Add((byte) words.Current);
            output = result.ToArray();
            return (uint) result.Count;
        }

        #endregion

        #region Private members

        private static uint ToWord(byte idx)
        {
            return idx;
        }

        #endregion
    }
}
