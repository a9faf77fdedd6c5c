/*
 * Codec registered for byte arrays that uses one whole word for each byte in both directions.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof (byte[]))]
    internal sealed class ByteArrayCodec : TypeCodec
    {
        public ByteArrayCodec()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            byte[] bytes = obj as byte[];
            PriroraAssert.Assert(null != bytes);
            return System.Linq.Enumerable.Select(bytes, (byte value) => (uint)value);
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            List<byte> bytes = new List<byte>();
            uint count = 0u;

            // Reading stops after maxWords words or at the end of the stream, whichever comes
            // first; for example, maxWords 4 with two words left yields two bytes.
            while (count++ < maxWords && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Only the low eight bits of each word are kept.
                bytes.Add((byte) reader.ReadUInt32BigEndian());
            }

            return bytes.ToArray();
        }
    }
}
