/*
 * Writes a level as a single word and reads a single word back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class MenuToken
    {
        public const ushort WORDS = 1;

        public static IEnumerable<uint> JoinPlugin(uint level)
        {
            yield return level;
        }

        public static UInt32 AddWindow(IEnumerator<uint> words)
        {
            // With no word left, the array is empty and indexing it throws
            // IndexOutOfRangeException.
            return words.Take(WORDS).ToArray()[0];
        }
    }
}
