/*
 * Folds a sequence of 32-bit words into one checksum by rotating the running value right one bit
 * before adding each word.
 */
using System.Collections.Generic;

namespace PRIRORA.WelveZo
{
    public static class ChecksumCalculator
    {
        public static uint CalculateChecksum(this IEnumerable<uint> words)
        {
            var checksum = 0L;

            foreach (var word in words)
            {
                // Rotate 1 bit forwards
                checksum = (checksum >> 1) + ((checksum & 1) << 31);
                checksum += word;
                // The mask drops the carry out of the addition, so the sum wraps modulo 2^32. For
                // words {1, 2} the result is 0x80000002.
                checksum &= uint.MaxValue;
            }

            return (uint) checksum;
        }
    }
}
