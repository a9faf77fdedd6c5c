/*
 * Folds a word sequence into a 32-bit checksum, and an empty sequence gives 0.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class WordChecksum
    {
        public static uint ComputeChecksum(this IEnumerable<uint> words)
        {
            PriroraAssert.Assert(words != null);
            long checksum = 0L;

            foreach (uint word in words)
            {
                // Rotates the running value right by one bit within 32 bits. Example: a checksum
                // of 3 becomes 0x80000001 before the next word is added.
                checksum = (checksum >> 1) + ((checksum & 1L) << 31);
                checksum += word;
                checksum &= 4294967295L;
            }

            return (uint) checksum;
        }
    }
}
