namespace PRIRORA.WelveZo.Annotations
{
  /// <summary>
  /// Marks addition in VersionOneDotTwo; only code with internal access can apply it.
  /// </summary>
  public class VersionOneDotTwoFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal VersionOneDotTwoFeatureAttribute() :
      base(ProtocolVersions.VersionOneDotTwo, VersionedAction.Add)
    {}
  }
}
