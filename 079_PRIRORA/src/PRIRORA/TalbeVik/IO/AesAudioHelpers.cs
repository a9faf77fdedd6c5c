namespace PRIRORA.TalbeVik.IO {
    using System.Collections.Generic;
    using System.Linq;

    using UtilsLib;

    /// <summary>
    /// Helper methods for AES Audio.
    /// </summary>
    public static class AesAudioHelpers {
        /// <summary>
        /// None marks a channel number whose parity gives neither Left nor Right.
        /// </summary>
        public enum AesChannel {
            None,
            Left,
            Right
        }

        /// <summary>
        /// Gets the numbers in pair.
        /// </summary>
        /// <value>
        /// The numbers in pair.
        /// </value>
        public static IEnumerable<ushort> NumbersInPair {
            // A pair always holds numbers 1 and 2; its count of 2 drives the arithmetic below.
            get { return Enumerable.Range(1, 2).Select(number => (ushort)number); }
        }

        /// <summary>
        /// Gets the mono channel number.
        /// </summary>
        /// <param name="ioDomainIndex">Index of the io domain.</param>
        /// <param name="componentIndex">Index of the component.</param>
        public static ushort GetMonoChannelNumber(ushort ioDomainIndex, ushort componentIndex) {
            // Numbers are 1-based, e.g. domain 3, component 2 gives (3-1)*2+2 = 6. A domain index
            // of 0 wraps around in the ushort cast.
            return (ushort)((ioDomainIndex - 1) * NumbersInPair.Count() + componentIndex);
        }

        /// <summary>
        /// Gets the channel pair name.
        /// </summary>
        /// <param name="pairNumber">The pair number.</param>
        public static string ConvertPairNumberToName(uint pairNumber) {
            // Pair numbers are 1-based; for 0 the unsigned subtraction below would wrap around.
            PriroraAssert.Assert(pairNumber != 0);
            var offset = (pairNumber - 1) * (uint)NumbersInPair.Count();

            // Pair 3 gives offset 4 and the name "5/6".
            return string.Format("{0}/{1}", offset + 1, offset + 2);
        }

        /// <summary>
        /// Returns "L" or "R" for the specified channel number in pair.
        /// </summary>
        /// <param name="numberInPair">The number in pair.</param>
        public static string ConvertNumberInPairToName(ushort numberInPair) {
            switch (numberInPair) {
                case 1:
                    return "L";
                case 2:
                    return "R";
                default:
                    throw new System.ArgumentOutOfRangeException("numberInPair");
            }
        }

        public static AesChannel GetAesChannelByParity(int channelNumber) {
            // Odd numbers give Left and even give Right, e.g. 5 is Left and 6 is Right. A negative
            // odd number leaves remainder -1 and gives None.
            int remainder = channelNumber % NumbersInPair.Count();

            switch (remainder) {
                case 1:
                    return AesChannel.Left;
                case 0:
                    return AesChannel.Right;
                default:
                    return AesChannel.None;
            }
        }

        public static string GetAesChannelLabel(AesChannel aesChannel) {
            PriroraAssert.Assert(aesChannel != AesChannel.None);

            switch (aesChannel) {
                case AesChannel.Left:
                    return "Left";
                case AesChannel.Right:
                    return "Right";
                default:
                    // Reached only for None, which the assert rejects.
                    return string.Empty;
            }
        }

        public static string GetAesChannelShortLabel(AesChannel aesChannel) {
            PriroraAssert.Assert(aesChannel != AesChannel.None);

            switch (aesChannel) {
                case AesChannel.Left:
                    return "L";
                case AesChannel.Right:
                    return "R";
                default:
                    return string.Empty;
            }
        }
    }
}
