/*
 * Codec that widens each byte to its own word and reads back up to maxWords big-endian words,
 * stopping early at the stream's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;


namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Encodes and decodes byte arrays as one word per byte.
    /// </summary>
    [Type(typeof(Byte[]))]
    sealed class  StoreManager : TypeCodec
    {
        public StoreManager()
        {
        }
        
        public override IEnumerable< UInt32 >  Encode(Object obj)
        {
            Byte[]  bytes = obj as Byte[];
            PriroraAssert.Assert(bytes != null);
            
            // Select is deferred, so the words are produced only as the caller enumerates the
            // result.
            return bytes.Select((value) => ((UInt32 )value));
        }
        
        public override Object  Decode(System.IO.BinaryReader  reader, UInt32  maxWords)
        {
            List< Byte >  bytes = new List< Byte >();
            UInt32  count = 0;
            while (count++ < maxWords && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Only the low 8 bits of each word are kept, so 0x1234 becomes 0x34.
                bytes.Add((Byte ) BinaryReaderHelpers.ReadUInt32BigEndian(reader));
            }
            
            return (bytes.ToArray());
        }
    }
}
