/*
 * Codec that sends an AnalogueInputMode as its integer value in one word and reads one big-endian
 * word back into the enum.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;


namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Encodes and decodes analogue input mode values as a single word.
    /// </summary>
    [Type(typeof(AnalogueInputMode))]
    sealed class  DirectoryTree : TypeCodec
    {
        public DirectoryTree()
        {
        }
        
        public override IEnumerable< UInt32 >  Encode(Object obj)
        {
            PriroraAssert.Assert(obj is AnalogueInputMode);
            
            AnalogueInputMode  mode = (AnalogueInputMode) obj;
            // Negative values wrap, so -1 becomes 0xFFFFFFFF.
            yield return (UInt32)((Int32)mode);
        }
        
        public override Object  Decode(System.IO.BinaryReader  reader, UInt32  maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode " + (typeof(AnalogueInputMode))?.ToString());
            // The cast does not check that the word names a defined member; exactly one word is
            // read whatever maxWords is.
            return (AnalogueInputMode)BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }
}
