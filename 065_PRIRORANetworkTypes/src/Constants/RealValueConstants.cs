namespace PRIRORA.NetworkTypes.Constants
{
  public static class RealValueConstants
  {
    /// <summary>
    /// The value (12 zeroes) that will be used locally for real +inf
    /// </summary>
    public const double PseudoInfinityValue = 1e12;
    /// <summary>
    /// The value (11 zeroes) to watch for to assume +inf from mixer
    /// </summary>
    public const double PseudoInfinityThreshold = 1e11;

    /// <summary>
    /// The value (-12 zeroes) that will be used locally for real -inf
    /// </summary>
    public const double NegativePseudoInfinityValue = -1e12;
    /// <summary>
    /// The value (-11 zeroes) to watch for to assume -inf from mixer
    /// </summary>
    public const double NegativePseudoInfinityThreshold = -1e11;

    /// <summary>
    /// Take a pseudo-infinity value and map it to a real value for local console use
    /// </summary>
    /// <param name="value">The value used by the mixer to represent infinity</param>
    /// <returns>double.PositiveInfinity if value is above PseudoInfinityThreshold, double.NegativeInfinity if value is below NegativePseudoInfinityThreshold, otherwise value unchanged</returns>
    public static double MapPseudoInfinityToInfinity(double value)
    {
      // Anything above 1e11 counts as +inf, so 1e12 or a slightly rounded 9.99e11 both map to
      // PositiveInfinity, while 5e10 passes through unchanged.
      if (value > PseudoInfinityThreshold)
      {
        return double.PositiveInfinity;
      }

      if (value < NegativePseudoInfinityThreshold)
      {
        return double.NegativeInfinity;
      }

      // NaN fails both comparisons and is returned as is.
      return value;
    }
  }
}
