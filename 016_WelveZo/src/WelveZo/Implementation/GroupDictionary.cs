/*
 * Writes an owner level unchanged as one word and reads it back as one big-endian uint; GroupCodec
 * places it after the id and the name.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class GroupDictionary
    {
        public const ushort WordLength = 1;
        
        public static IEnumerable<uint> Encode(uint words)
        {
            yield return words;
        }
        
        public static uint Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            return reader.ReadUInt32BigEndian();
        }
    }
}
