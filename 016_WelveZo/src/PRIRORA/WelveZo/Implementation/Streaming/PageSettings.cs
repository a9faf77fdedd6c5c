/*
 * Codec that sends a Boolean as word 1 or 0 and maps a big-endian word back, with any other word
 * decoding to null.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;


namespace PRIRORA.WelveZo.Implementation.Streaming
{
    /// <summary>
    /// Encodes and decodes boolean values as a single word.
    /// </summary>
    [Type(typeof(Boolean))]
    sealed class  PageSettings : TypeCodec
    {
        public PageSettings()
        {
        }
        
        public override IEnumerable< UInt32 >  Encode(Object obj)
        {
            PriroraAssert.Assert(obj is Boolean);
            yield return (Boolean)obj ? 1U : 0U;
        }
        
        public override Object  Decode(System.IO.BinaryReader  reader, UInt32  maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode bool");
            return ToBoolean(BinaryReaderHelpers.ReadUInt32BigEndian(reader));
        }
        
        /// <summary>
        /// Returns Object so an unexpected word such as 2 comes back as null, and a caller that
        /// unboxes the result to Boolean would then throw.
        /// </summary>
        private static Object  ToBoolean(UInt32  word)
        {
            switch (word)
            {
              case 0:
                  return false;
              case 1:
                  return true;
              default:
                  return null;
            }
        }
    }
}
