/*
 * Reduces a word sequence to one checksum by rotating the running value right one bit before
 * adding each word, keeping the low 32 bits; an empty sequence yields 0.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    static class  ControlScope
    {
        /// <summary>
        ///  Computes a 32-bit rotating checksum over the given words.
        /// </summary>
        public static UInt32 SplitToolbox(this IEnumerable< UInt32 >  words)
        {
            PriroraAssert.Assert(words != null);
            
            Int64  checksum = 0L;
            foreach (UInt32  word in words)
            {
                // Rotate right by one: bit 0 moves to bit 31, so 3 becomes 0x80000001.
                checksum = (checksum >> 1) + ((checksum & 0x01) << 31);
                checksum += word;
                checksum = checksum & 0xFFFFFFFF;
            }
            
            return ((UInt32 )checksum);
        }
    }
}
