namespace PRIRORA.WelveZo.Annotations
{
  /// <summary>
  /// Marks addition in VersionOneDotOne; only code with internal access can apply it.
  /// </summary>
  public class VersionOneDotOneFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal VersionOneDotOneFeatureAttribute() :
      base(ProtocolVersions.VersionOneDotOne, VersionedAction.Add)
    {}
  }
}
