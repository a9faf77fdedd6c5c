using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Helpers for analyser FFT lengths.
    /// </summary>
    public static class TfAnalyserEx
    {
        /// <summary>
        /// Returns true if the Analyser FFT Length is permitted for IR analysis.
        /// </summary>
        /// <param name="fftLen">Length of the FFT.</param>
        /// <returns>True if the length is permitted.</returns>
        public static bool IsPermittedIrFftLength(this TfAnalyserFftLength fftLen)
        {
            // Depends on the enum being ordered by size, so that the range covers every length
            // between the two limits.
            return (fftLen >= TfAnalyserFftLength.Fft256 && fftLen <= TfAnalyserFftLength.Fft4K);
        }

        /// <summary>
        /// Computes the number of samples we're going to be analysing by this FFT length.
        /// </summary>
        /// <param name="fftLen">Length of the FFT.</param>
        /// <returns>Computed length in samples</returns>
        public static int LengthInSamples(this TfAnalyserFftLength fftLen)
        {
            // The enum value is taken as a power of two over 128; for example, a value of 3 gives
            // 128*8 = 1024 samples.
            return 128 * (int) Math.Pow(2, (int) fftLen);
        }
    }
}
