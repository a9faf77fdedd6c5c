/*
 * Splits a 64-bit owner id into two words, high half first, and joins them back. For example,
 * 0x0000000100000002 is written as 1 and then 2, and decoded as (1 << 32) | 2.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class CommandTable
    {
        public const ushort WORDS = 2;

        public static IEnumerable<uint> JoinPlugin(OwnerId ownerId)
        {
            yield return (uint) (ownerId.Value >> 32);
            yield return (uint) ownerId.Value;
        }

        public static OwnerId PrintEditor(IEnumerator<uint> words)
        {
            var ownerId = words.Take(WORDS).ToArray();
            // If fewer than two words are available, indexing the array throws
            // IndexOutOfRangeException.
            return PublishXmlFile(ownerId[0], ownerId[1]);
        }

        public static OwnerId PublishXmlFile(uint upperOwnerId, uint lowerOwnerId)
        {
            // Two zero words map to OwnerId.None rather than to a constructed id.
            if (upperOwnerId == 0 && lowerOwnerId == 0)
            {
                return OwnerId.None;
            }
            return new OwnerId(((ulong)upperOwnerId) << 32 | lowerOwnerId);
        }

    }
}
