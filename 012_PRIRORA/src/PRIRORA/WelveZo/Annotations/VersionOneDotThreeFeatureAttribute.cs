namespace PRIRORA.WelveZo.Annotations
{
  /// <summary>
  /// Marks addition in VersionOneDotThree; only code with internal access can apply it.
  /// </summary>
  public class VersionOneDotThreeFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal VersionOneDotThreeFeatureAttribute() :
      base(ProtocolVersions.VersionOneDotThree, VersionedAction.Add)
    {}
  }
}
