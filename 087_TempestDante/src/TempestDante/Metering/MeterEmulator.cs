using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace TempestDante.Metering;

/// <summary>
/// Represents a class that performs emulations of meter slots.
/// </summary>
internal sealed class MeterEmulator {
  /// <summary>
  /// The default service identifier for unicasts.
  /// </summary>
  public const MeterDomain UnicastDomain = MeterDomain.UnicastType;

  /// <summary>
  /// The default folder identifier for unicasts.
  /// </summary>
  public const short UnicastFolder = 1;

  /// <summary>
  /// The buffer size used to initialize a new cache.
  /// </summary>
  public const int CacheSize = 8192;

  /// <summary>
  /// The thread-safe and fast bridge to the meter slots library's cache.
  /// </summary>
  private readonly MeterValuesCache cache;

  /// <summary>
  /// Initializes unmanaged resources of the <see cref="MeterEmulator"/>
  /// class.
  /// </summary>
  internal MeterEmulator() {
    // Registration runs once per instance, and every instance passes the same shared static
    // Profile.
    cache = MeterSlots.RegisterMetering(Profile);
  }

  /// <summary>
  /// Provides emulation of meter slots.
  /// </summary>
  private static readonly MeteringProfile Profile =
  new MeteringProfile(UnicastDomain, UnicastFolder, CacheSize) {
    SignalFormat = SignalFormat.DirectValues,
    LatchOverloads = true
  };

  /// <summary>
  /// Gets the value interface for the cache assigned to this instance of the
  /// metering client.
  /// </summary>
  public MeterValuesCache Cache => cache;
}
