namespace TempestDante.Metering;

/// <summary>
/// Provides extensions for working with index based meter slot ranges.
/// </summary>
internal static class MeterIndex {
  /// <summary>
  /// The lowest index number for any index-based meter.
  /// </summary>
  public const int MinIndex = 0;

  /// <summary>
  /// The highest index number for any index-based meter.
  /// </summary>
  public const int MaxIndex = 8191;

  /// <summary>
  /// Returns the first index that is tried when allocating index-based
  /// meters.
  /// </summary>
  /// <returns>The first candidate index.</returns>
  public static int FirstCandidate() => 1;

  /// <summary>
  /// Determines whether the specified instance lies within the range of
  /// index-based meters.
  /// </summary>
  /// <param name="index">
  /// The instance that is assumed to represent an index-based meter.
  /// </param>
  /// <returns>
  /// <c>true</c> if <paramref name="index"/> is a usable index-based meter;
  /// otherwise, <c>false</c>.
  /// </returns>
  public static bool IsValid(this int index) =>
    index is not (0 or > MaxIndex);
}
