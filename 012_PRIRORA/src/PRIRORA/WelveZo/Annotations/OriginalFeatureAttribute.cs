namespace PRIRORA.WelveZo.Annotations
{
  /// <summary>
  /// Marks addition in InitialVersion; only code with internal access can apply it.
  /// </summary>
  public class OriginalFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal OriginalFeatureAttribute() :
      base(ProtocolVersions.InitialVersion, VersionedAction.Add)
    {}
  }
}
