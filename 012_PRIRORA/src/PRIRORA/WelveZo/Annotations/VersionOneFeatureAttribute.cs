namespace PRIRORA.WelveZo.Annotations
{
  /// <summary>
  /// Marks addition in VersionOne; only code with internal access can apply it.
  /// </summary>
  public class VersionOneFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal VersionOneFeatureAttribute() :
      base(ProtocolVersions.VersionOne, VersionedAction.Add)
    {}
  }
}
