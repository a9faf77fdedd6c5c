using System;

namespace PRIRORA.WelveZo
{
  /// <summary>
  /// Interface providing intractable versioning details.
  /// </summary>
  public interface ISpecifiesVersionedAction
  {
    /// <summary>
    /// Schema version specifier in non-inclusive uint16_t.uint16_t format.
    /// </summary>
    Version Version { get; }
    /// <summary>
    /// Action to be take for the version.
    /// </summary>
    VersionedAction Action { get; }
  }
}
