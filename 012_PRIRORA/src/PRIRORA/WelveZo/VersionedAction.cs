using System;

namespace PRIRORA.WelveZo
{
  /// <summary>
  /// Action to be taken relative for a specified version.
  /// </summary>
  /// <remarks>
  /// - Add actions MUST only be accompanied by one version attribute;
  /// - Specified version actions MUST be iterated in non-inclusive uint16_t.uint16_t order;
  /// - There is no requirement for a Modify version attribute to reference the previous version
  ///   There may be one or more version intervening between the specified version and prior revisions!
  /// </remarks>
  public enum VersionedAction
  {
    /// <summary>
    /// Specified entiry has been added in the specified version.
    /// </summary>
    Add,
    /// <summary>
    /// Specified entity has been modified in the specified version. Either its type or the
    /// legal values for the entity may have been changed.
    /// </summary>
    Modify,
    /// <summary>
    /// Specified entity has been deprecated in the specified version.
    /// </summary>
    Deprecate
  }
}
