/*
 * Encodes an int as one word in two's complement, so -1 travels as 4294967295 and decodes back to
 * -1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(int))]
    internal sealed class ProcessSerializer : TypeCodec
    {
        public ProcessSerializer()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            // Unboxing needs exactly a boxed int, and the reinterpreting cast keeps all 32 bits of
            // a negative value.
            yield return (uint)((int)obj);
            yield break;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1U, "At least one word is required to decode int");
            // Reads one word, however large maxWords is.
            return (int)BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }
}
