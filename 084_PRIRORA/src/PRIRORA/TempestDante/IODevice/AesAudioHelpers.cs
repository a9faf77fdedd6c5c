/*
 * Maps between one-based stereo pair numbers, the two positions inside a pair and one-based mono
 * channel numbers, with two channels per pair throughout. For example, pair 3 is named "5/6", and
 * position 2 in it is "R".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.TempestDante.IODevice
{
    public static class AesAudioHelpers
    {
        /// <summary>
        /// Yields the two positions in a pair, 1 and 2, which are the only values
        /// ConvertNumberInPairToName accepts.
        /// </summary>
        public static IEnumerable<ushort> NumbersInPair
        {
            get
            {
                return Enumerable.Range(1, 2).Select(number => (ushort)number);
            }
        }

        public static ushort GetMonoChannelNumber(Io ioDomain, Component componentDomain)
        {
            // Pairs occupy consecutive channel couples, so Io index 2 with component index 1 gives
            // (2 - 1) * 2 + 1 = 3.
            return (ushort)((ioDomain.Index - 1) * 2 + componentDomain.Index);
        }

        public static string ConvertPairNumberToName(uint pairNumber)
        {
            // Zero-based first channel of the pair, so pair 1 gives 0 and the name "1/2".
            var nonOneBasedChannelNumberForPair = (pairNumber - 1) * 2;
            return string.Format("{0}/{1}", nonOneBasedChannelNumberForPair + 1, nonOneBasedChannelNumberForPair + 2);
        }

        public static string ConvertNumberInPairToName(ushort numberInPair)
        {
            switch (numberInPair)
            {
                case 1:
                    return "L";

                case 2:
                    return "R";

                default:
                    // Any value other than 1 or 2, including 0, is rejected.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
