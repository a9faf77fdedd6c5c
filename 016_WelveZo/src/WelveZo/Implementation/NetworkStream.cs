/*
 * Splits a 64-bit owner id into two words, high word first, and joins them back together;
 * GroupCodec uses these as the first two words of an owner record.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class NetworkStream
    {
        public const ushort WordLength = 2;
        
        public static IEnumerable<uint> Encode(OwnerId ownerId)
        {
            PriroraAssert.Assert(ownerId != null);
            // For example, the value 0x0000000500000007 is written as 5 and then 7.
            yield return HighWord(ownerId);
            yield return LowWord(ownerId);
        }
        
        private static uint HighWord(OwnerId ownerId)
        {
            PriroraAssert.Assert(ownerId != null);
            return (uint) (ownerId.Value >> 32);
        }
        
        private static uint LowWord(OwnerId ownerId)
        {
            PriroraAssert.Assert(ownerId != null);
            return (uint) ownerId.Value;
        }
        
        public static OwnerId Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            var words = Enumerable.Range(0, WordLength).Select(_ => reader.ReadUInt32BigEndian()).ToArray();
            return Decode(words[0], words[1]);
        }
        
        public static OwnerId Decode(uint highWord, uint lowWord)
        {
            if (highWord == 0
             && lowWord == 0)
            {
                // When both words are zero the result is OwnerId.None, not a new id of 0.
                return OwnerId.None;
            }
            // The ulong cast comes before the shift because shifting a uint by 32 in C# shifts by
            // 0, which would lose the high word's position.
            return new OwnerId(((ulong) highWord << 32) + lowWord);
        }
    }
}
