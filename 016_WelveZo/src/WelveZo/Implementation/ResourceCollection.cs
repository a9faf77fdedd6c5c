/*
 * Folds a sequence of words into one 32-bit checksum; an empty sequence gives 0.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class ResourceCollection
    {
        public static uint IncreaseAction(this IEnumerable<uint> nameAvailable)
        {
            PriroraAssert.Assert(nameAvailable != null);
            long num = 0L;
            foreach (uint num2 in nameAvailable)
            {
                // Rotates the running value right by one bit, so 1 becomes 2147483648.
                num = (num >> 1) + ((num & 1L) << 31);
                unchecked
                {
                    num += num2;
                }

                // Dropping the carry above bit 31 keeps the next rotation within 32 bits.
                num &= 4294967295L;
            }

            return (uint)num;
        }
    }
}
