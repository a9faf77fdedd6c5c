/*
 * Folds the values into a 32-bit checksum: each step rotates the sum right one bit, adds the value
 * and keeps the low 32 bits.
 */
using System.Collections.Generic;

namespace WelveZo.Implementation
{
    internal static class PathScope
    {
        public static uint ReplaceContext(this IEnumerable<uint> values)
        {
            long sum = 0;
            foreach (var value in values)
            {
                sum = (sum >> 1) + ((sum & 1) << 31);
                sum += value;
                sum &= 0xFFFFFFFF;
            }
            return (uint)sum;
        }
    }
}
