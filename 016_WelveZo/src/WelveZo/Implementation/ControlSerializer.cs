/*
 * Converts a byte array to and from a run of 32-bit words, one word per byte. Encode widens each
 * byte into its own word, and Decode reads big-endian words back and keeps only the low eight bits
 * of each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(byte[]))]
    internal sealed class ControlSerializer : TypeCodec
    {
        public ControlSerializer()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            var array = obj as byte[];
            PriroraAssert.Assert(array != null);
            // The projection is deferred, so the array is only walked when the caller enumerates
            // the result.
            return array.Select((byte b) => (uint)b);
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            var list = new List<byte>();
            uint num = 0U;
            // Reading stops after maxWords words or at the end of the stream, whichever comes
            // first; with maxWords 3 the post-increment lets num 0, 1 and 2 pass, so at most three
            // words are read, and maxWords 0 yields an empty array.
            while (num++ < maxWords && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // The cast keeps only the low byte, so a word of 321 becomes 65.
                list.Add((byte)BinaryReaderHelpers.ReadUInt32BigEndian(reader));
            }
            return list.ToArray();
        }
    }
}
