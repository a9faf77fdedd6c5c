/*
 * Codec that sends a UInt32 unchanged in one word and returns each big-endian word read as a boxed
 * UInt32.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;


namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Encodes and decodes unsigned 32-bit values as a single word.
    /// </summary>
    [Type(typeof(UInt32))]
    sealed class  PartitionManager : TypeCodec
    {
        public PartitionManager()
        {
        }
        
        public override IEnumerable< UInt32 >  Encode(Object obj)
        {
            // Also accepts a boxed Int32, reinterpreting -1 as 0xFFFFFFFF; any other boxed type
            // throws on unboxing.
            yield return (obj is UInt32) ? (UInt32)obj : (UInt32)((Int32)obj);
        }
        
        public override Object  Decode(System.IO.BinaryReader  reader, UInt32  maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode UInt32");
            return BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }
}
