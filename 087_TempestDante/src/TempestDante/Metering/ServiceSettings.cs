using PRIRORA.Severity;

namespace TempestDante.Metering;

/// <summary>
/// Contains pertinent service-level settings and values.
/// </summary>
internal static class ServiceSettings {
  /// <summary>
  /// The source of severity-based tracing messages.
  /// </summary>
  public static readonly SeverityTraceSource TraceSource = new("TempestDante.Metering");
}
