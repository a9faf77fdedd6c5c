using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox.Annotations
{
  /// <summary>
  /// Added by stage-box device contract 2.0.
  /// </summary>
  public sealed class VersionTwoPointZeroStageBoxFeatureAttribute : VersionActionAttribute
  {
    /// <summary>
    /// For internal use only.
    /// </summary>
    internal VersionTwoPointZeroStageBoxFeatureAttribute() :
      base(new Version(2, 0), VersionedAction.Add)
    {}
  }
}
