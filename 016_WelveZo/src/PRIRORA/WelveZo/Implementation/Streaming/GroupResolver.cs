/*
 * Codec that sends an Int32 as its two's-complement bit pattern in one word and reads a big-endian
 * word back as Int32.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;


namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Encodes and decodes signed 32-bit values as a single word.
    /// </summary>
    [Type(typeof(Int32))]
    sealed class  GroupResolver : TypeCodec
    {
        public GroupResolver()
        {
        }
        
        public override IEnumerable< UInt32 >  Encode(Object obj)
        {
            // obj must be a boxed Int32, or the unbox throws; -1 encodes as 0xFFFFFFFF and decodes
            // back to -1.
            yield return (UInt32)((Int32)obj);
        }
        
        public override Object  Decode(System.IO.BinaryReader  reader, UInt32  maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode int");
            return (Int32)BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }
}
