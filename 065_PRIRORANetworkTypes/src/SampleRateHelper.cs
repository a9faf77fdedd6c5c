using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Maps SampleRate enum values to Hz by their position in the table.
    /// </summary>
    public static class SampleRateHelper
    {
        /// <summary>
        /// The position in this table is the SampleRate enum value, so the order must match the
        /// enum exactly. Index 0 is Variable, shown as 1.0.
        /// </summary>
        static readonly double[] s_rate = new double[]
        {
            1.0,    // Variable
            48000, 96000, 32000, 38400, 44100, 64000, 88200, 176400, 192000,
        };

        /// <summary>
        /// Returns the associated rate in Hz for the given sample rate, or 1 if we're Variable.
        /// </summary>
        /// <param name="sampleRate">The sample rate.</param>
        /// <returns>The rate in Hz.</returns>
        public static double Rate(this SampleRate sampleRate)
        {
            // Any value outside the table's range throws IndexOutOfRangeException.
            return s_rate[(int)sampleRate];
        }

        /// <summary>
        /// Converts a raw sample rate in Hz to a SampleRate enum value
        /// </summary>
        /// <param name="rateInHz">Raw sample rate</param>
        /// <returns>The corresponding SampleRate value or null if the rate is not found</returns>
        public static SampleRate? ConvertToSampleRate(double rateInHz)
        {
            for (int i = 0; i < s_rate.Length; i++)
            {
                // double.Epsilon is the smallest positive double, so this is in effect an exact
                // match; 48000.0001 returns null. An input of 1.0 returns Variable.
                if (Math.Abs(s_rate[i] - rateInHz) <= double.Epsilon)
                {
                    return (SampleRate) i;
                }
            }

            return null;
        }
    }
}
