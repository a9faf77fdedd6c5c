/*
 * Passes a uint through unchanged as a single word in both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(uint))]
    internal sealed class PaneLayout : TypeCodec
    {
        public PaneLayout()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            // Unboxing needs exactly a boxed uint; because the iterator is deferred, a wrong type
            // only throws when the result is enumerated.
            yield return (uint)obj;
            yield break;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1U, "At least one word is required to decode UInt32");
            // Reads one word, however large maxWords is.
            return BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }
}
