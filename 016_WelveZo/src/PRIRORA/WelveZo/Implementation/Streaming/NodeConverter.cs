/*
 * Codec that sends a Single as its raw IEEE 754 bit pattern in one word and reads a big-endian
 * word back into a Single.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIRORA.UtilsLib;


namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Encodes and decodes single precision values as a single word.
    /// </summary>
    [Type(typeof(Single))]
    sealed class  NodeConverter : TypeCodec
    {
        public NodeConverter()
        {
        }
        
        public override IEnumerable< UInt32 >  Encode(Object obj)
        {
            PriroraAssert.Assert(obj is Single);
            
            Byte[]  bytes = BitConverter.GetBytes((Single) obj);
            // GetBytes and ToUInt32 use the same machine byte order, so the word is the float's
            // bits on any platform; 1.0f gives 0x3F800000.
            yield return BitConverter.ToUInt32(bytes, 0);
        }
        
        public override Object  Decode(System.IO.BinaryReader  reader, UInt32  maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode float");
            return BitConverter.ToSingle(BitConverter.GetBytes(BinaryReaderHelpers.ReadUInt32BigEndian(reader)), 0);
        }
    }
}
