namespace PRIRORA.WelveZo.Annotations
{
  /// <summary>
  /// Marks deprecation in VersionOne; only code with internal access can apply it.
  /// </summary>
  public sealed class DeprecatedInVersionOneAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only
    /// </summary>
    internal DeprecatedInVersionOneAttribute() :
      base(ProtocolVersions.VersionOne, VersionedAction.Deprecate)
    {}
  }
}
